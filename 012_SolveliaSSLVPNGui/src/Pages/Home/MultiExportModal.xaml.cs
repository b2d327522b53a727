using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class MultiExportModal : UserControl
{
    public MultiExportModal()
    {
        InitializeComponent();
    }
}
