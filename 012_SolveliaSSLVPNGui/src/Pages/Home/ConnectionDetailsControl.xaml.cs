using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class ConnectionDetailsControl : UserControl
{
    public ConnectionDetailsControl()
    {
        InitializeComponent();
    }
}
