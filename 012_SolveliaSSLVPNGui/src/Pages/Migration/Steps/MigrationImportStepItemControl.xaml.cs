using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Steps
{
    /// <summary>
    /// Interaction logic for MigrationImportStepItemControl.xaml
    /// </summary>
    public partial class MigrationImportStepItemControl : UserControl
    {
        /// <summary>
        /// Layout-only item control; its data comes from MigrationImportStepItemControlVm.
        /// </summary>
        public MigrationImportStepItemControl()
        {
            InitializeComponent();
        }
    }
}
