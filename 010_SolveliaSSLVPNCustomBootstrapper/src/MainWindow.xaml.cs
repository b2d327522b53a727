using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Solvelia.SSLVPN.CustomBootstrapper.Common;
using Solvelia.SSLVPN.CustomBootstrapper.Extensions;
using Solvelia.SSLVPN.CustomBootstrapper.Pages;
using Solvelia.SSLVPN.CustomBootstrapper.ViewModels;

namespace Solvelia.SSLVPN.CustomBootstrapper {
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml: shows the page the view model is on, or the error
    /// page.
    /// </summary>
    public partial class MainWindow : Window {
        private readonly MainWindowVm _mainWindowVm;
        private readonly Dictionary<SetupPage, UserControl> _pages;
        private readonly ErrorPage _errorPage;

        public MainWindow(MainWindowVm mainWindowVm) {
            _mainWindowVm = mainWindowVm;
            InitializeComponent();
            DataContext = _mainWindowVm;

            var licensePage = new LicensePage(mainWindowVm);
            licensePage.RtbLicense.SetRtf(mainWindowVm.LicenseRtf);
            var privacyPage = new PrivacyPage(mainWindowVm);
            privacyPage.RtbPrivacy.SetRtf(mainWindowVm.PrivacyRtf);

            _pages = new Dictionary<SetupPage, UserControl> {
                { SetupPage.INDEX, new IndexPage(mainWindowVm) },
                { SetupPage.LICENSE, licensePage },
                { SetupPage.PRIVACY, privacyPage },
                { SetupPage.INSTALL, new InstallPage(mainWindowVm) },
                { SetupPage.MODIFY, new ModifyPage(mainWindowVm) },
                { SetupPage.OPTIONS, new OptionsPage(mainWindowVm) },
                { SetupPage.ENROLLMENT, new EnrollmentPage(mainWindowVm) },
            };
            _errorPage = new ErrorPage(mainWindowVm);
            ShowPage();

            _mainWindowVm.PropertyChanged += OnPropertyChanged;
            SourceInitialized += (_, _) => _mainWindowVm.WindowHandle = new WindowInteropHelper(this).Handle;
            // The window stays open while the engine works; closing it otherwise ends the setup.
            Closing += (_, e) => e.Cancel = _mainWindowVm.IsBusy;
            Closed += (_, _) => _mainWindowVm.Cancel();
        }

        /// <summary>
        /// The engine reports on its own thread, so the page switch goes through the dispatcher.
        /// </summary>
        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e) {
            Dispatcher.BeginInvoke(() => {
                if (e.PropertyName is nameof(MainWindowVm.CurrentPage) or nameof(MainWindowVm.IsError))
                    ShowPage();

                CommandManager.InvalidateRequerySuggested();
            });
        }

        private void ShowPage() {
            PageHost.Content = _mainWindowVm.IsError ? _errorPage : _pages[_mainWindowVm.CurrentPage];
        }
    }
}
