using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Information.Tabs;

public partial class LicenseItemControl : UserControl
{
    public LicenseItemControl()
    {
        InitializeComponent();
    }
}
