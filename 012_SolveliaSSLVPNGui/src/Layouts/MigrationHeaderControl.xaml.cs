using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Layouts;

public partial class MigrationHeaderControl : UserControl
{
    public MigrationHeaderControl()
    {
        InitializeComponent();
    }
}
