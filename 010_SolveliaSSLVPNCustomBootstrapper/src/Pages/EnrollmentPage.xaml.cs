/*
 * Page whose XAML bindings resolve against the MainWindowVm passed in. Checking a checkbox wired
 * to OnChecked moves keyboard focus to EnrollmentTextBox.
 */
using System.Windows;
using System.Windows.Controls;

namespace Solvelia.SSLVPN.CustomBootstrapper.Pages {
    /// <summary>
    /// Interaktionslogik für EnrollmentPage.xaml.
    /// </summary>
    public partial class EnrollmentPage : UserControl {
        public EnrollmentPage(ViewModels.MainWindowVm mainWindowVm) {
            InitializeComponent();
            DataContext = mainWindowVm;
        }

        private void OnChecked(object sender, RoutedEventArgs e) {
            if (sender is CheckBox cb) {
                // IsChecked is a bool?, so comparing with true leaves focus alone for both the
                // unchecked and the indeterminate states.
                if (cb.IsChecked == true) {
                    EnrollmentTextBox.Focus();
                }
            }
        }
    }
}
