using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class DeleteItemControl : UserControl
{
    public DeleteItemControl()
    {
        InitializeComponent();
    }
}
