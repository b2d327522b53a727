using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Layouts;

public partial class LeftMenuControl : UserControl
{
    public LeftMenuControl()
    {
        InitializeComponent();
    }
}
