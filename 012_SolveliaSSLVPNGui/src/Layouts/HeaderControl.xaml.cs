using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Layouts;

public partial class HeaderControl : UserControl
{
    public HeaderControl()
    {
        InitializeComponent();
    }
}
