using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class ExcludeSSIDModalControl : UserControl
{
    public ExcludeSSIDModalControl()
    {
        InitializeComponent();
    }
}
