using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class SelectedConnection : UserControl
{
    public SelectedConnection()
    {
        InitializeComponent();
    }
}
