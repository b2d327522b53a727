using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Information.Tabs;

public partial class LicensesTabControl : UserControl
{
    public LicensesTabControl()
    {
        InitializeComponent();
    }
}
