/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Steps
{

    /// <summary>
    /// Interaction logic for MigrationFinalStepControl.xaml
    /// </summary>
    public partial class MigrationFinalStepControl : UserControl
    {
        public MigrationFinalStepControl()
        {
            InitializeComponent();
        }
    }
}
