using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Steps;

public partial class MigrationWelcomeStepControl : UserControl
{
    public MigrationWelcomeStepControl()
    {
        InitializeComponent();
    }
}
