/*
 * Code-behind for a WPF control whose only logic loads its XAML content.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.Gui.Pages.Home
{
    /// <summary>
    /// Interaction logic for UndefinedCredentialsModal.xaml
    /// </summary>
    public partial class UndefinedCredentialsModal : UserControl
    {
        public UndefinedCredentialsModal()
        {
            InitializeComponent();
        }
    }
}
