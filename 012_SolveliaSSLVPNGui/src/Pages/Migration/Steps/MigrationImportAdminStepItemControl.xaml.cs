/*
 * Code-behind for a single row of the admin import list; it only loads the layout defined in its
 * XAML.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Migration.Steps
{
    /// <summary>
    /// Interaction logic for MigrationImportAdminStepItemControl.xaml
    /// </summary>
    public partial class MigrationImportAdminStepItemControl : UserControl
    {
        #region Constructor

        public MigrationImportAdminStepItemControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
