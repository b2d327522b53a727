using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Layouts;

public partial class MigrationLayout : UserControl
{
    public MigrationLayout()
    {
        InitializeComponent();
    }
}
