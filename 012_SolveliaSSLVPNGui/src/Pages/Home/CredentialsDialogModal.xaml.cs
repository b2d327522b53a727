using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class CredentialsDialogModal : UserControl
{
    public CredentialsDialogModal()
    {
        InitializeComponent();
    }
}
