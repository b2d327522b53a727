using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Import;

public partial class ImportPage : UserControl
{
    public ImportPage()
    {
        InitializeComponent();
    }
}
