using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class MultiImportSuccessModal : UserControl
{
    public MultiImportSuccessModal()
    {
        InitializeComponent();
    }
}
