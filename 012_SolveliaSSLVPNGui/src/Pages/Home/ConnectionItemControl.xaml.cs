using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class ConnectionItemControl : UserControl
{
    public ConnectionItemControl()
    {
        InitializeComponent();
    }
}
