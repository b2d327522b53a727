using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class EditCredentialModal : UserControl
{
    public EditCredentialModal()
    {
        InitializeComponent();
    }
}
