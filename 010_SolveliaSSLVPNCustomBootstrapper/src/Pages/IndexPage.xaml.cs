/*
 * Index page view whose XAML bindings resolve against the given MainWindowVm, which is also held
 * in a private readonly field.
 */
using System.Windows.Controls;

namespace Solvelia.SSLVPN.CustomBootstrapper.Pages {
    /// <summary>
    /// Interaktionslogik für IndexPage.xaml.
    /// </summary>
    public partial class IndexPage : UserControl {
        private readonly ViewModels.MainWindowVm _mainWindowVm;

        public IndexPage(ViewModels.MainWindowVm mainWindowVm) {
            _mainWindowVm = mainWindowVm;
            InitializeComponent();
            DataContext = _mainWindowVm;
        }
    }
}
