using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Layouts;

public partial class CollapsedLayout : UserControl
{
    public CollapsedLayout()
    {
        InitializeComponent();
    }
}
