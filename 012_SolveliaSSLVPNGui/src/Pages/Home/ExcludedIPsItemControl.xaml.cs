using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class ExcludedIPsItemControl : UserControl
{
    public ExcludedIPsItemControl()
    {
        InitializeComponent();
    }
}
