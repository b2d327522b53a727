/*
 * Error page view that binds to the MainWindowVm it receives. DataContext is set after
 * InitializeComponent, and the view model is also kept in a private field.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.CustomBootstrapper.Pages {
    /// <summary>
    /// Interaktionslogik für ErrorPage.xaml.
    /// </summary>
    public partial class ErrorPage : UserControl {
        private readonly ViewModels.MainWindowVm _mainWindowVm;

        public ErrorPage(ViewModels.MainWindowVm mainWindowVm) {
            _mainWindowVm = mainWindowVm;
            InitializeComponent();
            DataContext = _mainWindowVm;
        }
    }
}
