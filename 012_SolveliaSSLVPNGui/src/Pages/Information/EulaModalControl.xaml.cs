using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Information;

public partial class EulaModalControl : UserControl
{
    public EulaModalControl()
    {
        InitializeComponent();
    }
}
