using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Information.Tabs;

public partial class LicenseViewControl : UserControl
{
    public LicenseViewControl()
    {
        InitializeComponent();
    }
}
