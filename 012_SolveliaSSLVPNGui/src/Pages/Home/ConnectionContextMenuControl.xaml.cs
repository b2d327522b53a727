using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class ConnectionContextMenuControl : UserControl
{
    public ConnectionContextMenuControl()
    {
        InitializeComponent();
    }
}
