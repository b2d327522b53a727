using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class MultiImportErrorModal : UserControl
{
    public MultiImportErrorModal()
    {
        InitializeComponent();
    }
}
