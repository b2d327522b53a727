using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class ConnectionsScrollViewerControl : UserControl
{
    public ConnectionsScrollViewerControl()
    {
        InitializeComponent();
    }
}
