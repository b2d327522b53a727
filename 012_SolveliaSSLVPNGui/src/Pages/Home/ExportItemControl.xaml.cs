using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class ExportItemControl : UserControl
{
    public ExportItemControl()
    {
        InitializeComponent();
    }
}
