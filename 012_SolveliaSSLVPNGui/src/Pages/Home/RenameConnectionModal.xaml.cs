using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class RenameConnectionModal : UserControl
{
    public RenameConnectionModal()
    {
        InitializeComponent();
    }
}
