using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Layouts;

public partial class MainLayout : UserControl
{
    public MainLayout()
    {
        InitializeComponent();
    }
}
