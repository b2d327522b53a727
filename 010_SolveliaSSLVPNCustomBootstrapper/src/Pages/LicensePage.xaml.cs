/*
 * License page view that binds to the MainWindowVm passed in; the constructor stores it, builds
 * the XAML, then assigns DataContext.
 */
using System.Windows.Controls;
using WixToolset.Mba.Core;

namespace Solvelia.SSLVPN.CustomBootstrapper.Pages {
    /// <summary>
    /// Interaktionslogik für LicensePage.xaml.
    /// </summary>
    public partial class LicensePage : UserControl {
        private readonly ViewModels.MainWindowVm _mainWindowVm;

        public LicensePage(ViewModels.MainWindowVm mainWindowVm) {
            _mainWindowVm = mainWindowVm;
            InitializeComponent();
            DataContext = _mainWindowVm;
        }
    }
}
