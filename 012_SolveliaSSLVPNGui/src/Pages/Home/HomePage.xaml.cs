using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class HomePage : UserControl
{
    public HomePage()
    {
        InitializeComponent();
    }
}
