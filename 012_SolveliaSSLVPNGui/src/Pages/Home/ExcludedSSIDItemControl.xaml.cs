using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class ExcludedSSIDItemControl : UserControl
{
    public ExcludedSSIDItemControl()
    {
        InitializeComponent();
    }
}
