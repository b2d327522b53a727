using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class MultiDeleteModal : UserControl
{
    public MultiDeleteModal()
    {
        InitializeComponent();
    }
}
