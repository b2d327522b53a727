using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

public partial class EmptyConnectionControl : UserControl
{
    public EmptyConnectionControl()
    {
        InitializeComponent();
    }
}
