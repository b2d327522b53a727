using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Windows.Input;
using Microsoft.Win32;
using Solvelia.SSLVPN.CustomBootstrapper.Commands;
using Solvelia.SSLVPN.CustomBootstrapper.Commands.Cli;
using Solvelia.SSLVPN.CustomBootstrapper.Common;
using Solvelia.SSLVPN.CustomBootstrapper.Extensions;
using Solvelia.SSLVPN.CustomBootstrapper.NativeMethods;
using Solvelia.SSLVPN.CustomBootstrapper.Properties;
using Solvelia.SSLVPN.CustomBootstrapper.Utils;
using WixToolset.Mba.Core;

namespace Solvelia.SSLVPN.CustomBootstrapper.ViewModels {
    /// <summary>
    /// The wizard shared by every page: detects what is installed, leads through the pages and
    /// plans and applies install, upgrade, repair or uninstall through the engine. In silent mode
    /// it runs the same steps without pages and writes its texts to the console.
    /// </summary>
    public class MainWindowVm : INotifyPropertyChanged {
        private const string BUNDLE_VERSION_VARIABLE = "WixBundleVersion";

        /// <summary>
        /// Burn variables that the bundle hands on to the client package.
        /// </summary>
        private const string ENROLLMENT_PROFILE_VARIABLE = "EnrollmentProfile";
        private const string ENROLLMENT_FORCE_VARIABLE = "EnrollmentForce";
        private const string IMPORT_AS_SYSTEM_CONNECTION_VARIABLE = "ImportAsSystemConnection";

        private static readonly TimeSpan SERVICE_TIMEOUT = TimeSpan.FromSeconds(60);

        /// <summary>
        /// The pages that Next and Back walk through, in the order of <see cref="SetupPage"/>.
        /// </summary>
        private static readonly SetupPage[] WIZARD_PAGES = [SetupPage.INDEX, SetupPage.LICENSE, SetupPage.PRIVACY, SetupPage.OPTIONS, SetupPage.ENROLLMENT];

        private static readonly int EXIT_USER_CANCELED = unchecked((int)ERROR_CODE.ERROR_INSTALL_USEREXIT);

        private readonly BootstrapperApplication _bootstrapper;
        private readonly ErrorHandler _errorHandler = new();

        private SetupPage _currentPage = SetupPage.INDEX;
        private SetupState _state = SetupState.Installation;
        private bool _upToDate;
        private bool _detected;
        private bool _ended;
        private int _exitCode;
        private int _progress;
        private bool _isBusy;
        private bool _isFinished;
        private bool _isError;
        private string _installedVersion = string.Empty;
        private string _statusText = string.Empty;
        private string _errorTitle = string.Empty;
        private string _errorMessage = string.Empty;
        private bool _licenseAccepted;
        private bool _privacyAccepted;
        private bool _enrollmentEnabled;
        private string _enrollmentProfile;
        private bool _importAsSystemConnection;

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raised once, with the exit code for the engine, when the setup is over.
        /// </summary>
        public event Action<int>? Finished;

        public MainWindowVm(BootstrapperApplication bootstrapper) {
            _bootstrapper = bootstrapper;

            Cli = ParseCommandLine(bootstrapper.Command.CommandLine, out var silent);
            IsSilent = silent;
            _licenseAccepted = Cli.AcceptLicenseAgreement;
            _enrollmentProfile = Cli.EnrollmentProfile;
            _enrollmentEnabled = Cli.EnrollmentProfile.Length > 0;
            _importAsSystemConnection = Cli.ImportAsSystemConnection;
            BundleVersion = Engine.GetVariableVersion(BUNDLE_VERSION_VARIABLE);

            bootstrapper.DetectRelatedBundle += OnDetectRelatedBundle;
            bootstrapper.DetectPackageComplete += OnDetectPackageComplete;
            bootstrapper.DetectComplete += OnDetectComplete;
            bootstrapper.PlanComplete += OnPlanComplete;
            bootstrapper.Progress += OnProgress;
            bootstrapper.ApplyComplete += OnApplyComplete;

            NextCommand = new RelayCommand(_ => CanGoNext(), _ => GoNext());
            BackCommand = new RelayCommand(_ => CanGoBack(), _ => GoBack());
            InstallCommand = new RelayCommand(_ => CanInstall(), _ => StartAction(State == SetupState.Upgrade ? SetupState.Upgrade : SetupState.Installation));
            RepairCommand = new RelayCommand(_ => CanModify(), _ => StartAction(SetupState.Repair));
            UninstallCommand = new RelayCommand(_ => CanModify(), _ => StartAction(SetupState.Uninstallation));
            CancelCommand = new RelayCommand(_ => !IsBusy && !IsFinished, _ => Cancel());
            CloseCommand = new RelayCommand(_ => IsFinished, _ => Cancel());
        }

        private IEngine Engine => _bootstrapper.Engine;

        /// <summary>
        /// The switches of the engine's command line.
        /// </summary>
        internal CliCommands Cli { get; }

        /// <summary>
        /// Set by "/s" or "/silent": no window, texts go to the console.
        /// </summary>
        public bool IsSilent { get; }

        /// <summary>
        /// The main window's handle, the parent of the engine's own dialogs.
        /// </summary>
        public IntPtr WindowHandle { get; set; }

        public ICommand NextCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand InstallCommand { get; }
        public ICommand RepairCommand { get; }
        public ICommand UninstallCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand CloseCommand { get; }

        public SetupPage CurrentPage {
            get => _currentPage;
            private set => SetField(ref _currentPage, value);
        }

        public SetupState State {
            get => _state;
            private set {
                if (SetField(ref _state, value)) {
                    OnPropertyChanged(nameof(IsUpgrade));
                    OnPropertyChanged(nameof(WelcomeText));
                    OnPropertyChanged(nameof(InstallButtonText));
                    OnPropertyChanged(nameof(ProgressHeader));
                }
            }
        }

        public bool IsUpgrade => State == SetupState.Upgrade;

        public string BundleVersion { get; }

        public string InstalledVersion {
            get => _installedVersion;
            private set => SetField(ref _installedVersion, value);
        }

        public string WelcomeText => IsUpgrade
            ? LanguageProvider.GetString(Constants.UPGRADE_INDEX_CONTENT_STATUS) + "\n" + LanguageProvider.GetString(Constants.UPGRADE_INDEX_CONTENT_INFO)
            : LanguageProvider.GetString(Constants.INDEX_CONTENT);

        public string InstallButtonText => LanguageProvider.GetString(IsUpgrade ? Constants.UPGRADE_BUTTON : Constants.INSTALL_BUTTON);

        public string ProgressHeader => LanguageProvider.GetString(State switch {
            SetupState.Installation => Constants.INSTALL_PROGRESS_CONTENT,
            SetupState.Upgrade => Constants.UPGRADE_PROGRESS_CONTENT,
            _ => Constants.MODIFY_PROGRESS_CONTENT
        });

        /// <summary>
        /// The licence and privacy texts (RTF) in English on an English system, else in German.
        /// </summary>
        public string LicenseRtf => IsEnglish ? Resources.eula_en : Resources.eula;
        public string PrivacyRtf => IsEnglish ? Resources.privacy_en : Resources.privacy;

        private static bool IsEnglish => CultureInfo.InstalledUICulture.Name == Constants.CULTURE_EN;

        public int Progress {
            get => _progress;
            private set => SetField(ref _progress, value);
        }

        public string StatusText {
            get => _statusText;
            private set => SetField(ref _statusText, value);
        }

        public bool IsBusy {
            get => _isBusy;
            private set => SetField(ref _isBusy, value);
        }

        public bool IsFinished {
            get => _isFinished;
            private set => SetField(ref _isFinished, value);
        }

        public bool IsError {
            get => _isError;
            private set => SetField(ref _isError, value);
        }

        public string ErrorTitle {
            get => _errorTitle;
            private set => SetField(ref _errorTitle, value);
        }

        public string ErrorMessage {
            get => _errorMessage;
            private set => SetField(ref _errorMessage, value);
        }

        public bool LicenseAccepted {
            get => _licenseAccepted;
            set => SetField(ref _licenseAccepted, value);
        }

        public bool PrivacyAccepted {
            get => _privacyAccepted;
            set => SetField(ref _privacyAccepted, value);
        }

        public bool EnrollmentEnabled {
            get => _enrollmentEnabled;
            set {
                if (SetField(ref _enrollmentEnabled, value))
                    OnPropertyChanged(nameof(IsEnrollmentInvalid));
            }
        }

        public string EnrollmentProfile {
            get => _enrollmentProfile;
            set {
                if (SetField(ref _enrollmentProfile, value))
                    OnPropertyChanged(nameof(IsEnrollmentInvalid));
            }
        }

        /// <summary>
        /// An enabled enrollment needs a Base64 profile.
        /// </summary>
        public bool IsEnrollmentInvalid => EnrollmentEnabled && (EnrollmentProfile.Trim().Length == 0 || !EnrollmentProfile.Trim().IsBase64String());

        public bool ImportAsSystemConnection {
            get => _importAsSystemConnection;
            set => SetField(ref _importAsSystemConnection, value);
        }

        /// <summary>
        /// Reads the switches of <see cref="CliStrings"/>; "/enrollment" takes the next argument
        /// as its value. Unknown arguments are left to the engine.
        /// </summary>
        internal static CliCommands ParseCommandLine(string commandLine, out bool silent) {
            var cli = new CliCommands();
            var args = (commandLine ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            silent = false;

            for (var i = 0; i < args.Length; i++) {
                switch (args[i]) {
                    case CliStrings.ARG_S:
                    case CliStrings.ARG_SILENT:
                        silent = true;
                        break;
                    case CliStrings.ARG_ENROLLMENT when i + 1 < args.Length:
                        cli.EnrollmentProfile = args[++i];
                        break;
                    case CliStrings.ARG_ACCEPT_LICENSE:
                        cli.AcceptLicenseAgreement = true;
                        break;
                    case CliStrings.ARG_SHOW_LICENSE:
                        cli.ShowLicense = true;
                        break;
                    case CliStrings.ARG_FORCE_ENROLLMENT:
                        cli.EnrollmentForce = true;
                        break;
                    case CliStrings.ARG_IMPORT_AS_SYSTEM_CONNECTION:
                        cli.ImportAsSystemConnection = true;
                        break;
                }
            }

            return cli;
        }

        /// <summary>
        /// Shows the licence for "/show-license", else checks the architecture and starts the
        /// detection.
        /// </summary>
        public void Start() {
            if (Cli.ShowLicense) {
                Console.WriteLine(RtfUtil.RtfToPlainText(LicenseRtf));
                Console.WriteLine(Constants.LICENSE_AGREED);
                Finish(0);
                return;
            }

            var architecture = KernelMethods.GetNativeArchitecture();
            if (architecture != KernelMethods.MachineType.X64 && architecture != KernelMethods.MachineType.Arm64) {
                ShowMessage(Constants.ERROR_PAGE_TITLE_ERROR, LanguageProvider.GetString(Constants.ERROR_ARCHITECTURE), unchecked((int)ERROR_CODE.ERROR_INSTALL_PLATFORM_UNSUPPORTED));
                return;
            }

            Engine.Detect();
        }

        /// <summary>
        /// Ends the setup: with the result once it is done, else as canceled by the user.
        /// </summary>
        public void Cancel() {
            if (IsBusy)
                return;

            Finish(IsFinished ? _exitCode : EXIT_USER_CANCELED);
        }

        /// <summary>
        /// An exception in the UI ends on the error page.
        /// </summary>
        public void ShowUiError(Exception exception) {
            Engine.Log(LogLevel.Error, exception.ToString());
            IsBusy = false;
            ShowMessage(Constants.ERROR_PAGE_TITLE_ERROR, LanguageProvider.GetString(MSG_CODE.ERROR_UI_ERROR.ToString()), unchecked((int)ERROR_CODE.ERROR_INSTALL_UI_FAILURE));
        }

        private void OnDetectRelatedBundle(object? sender, DetectRelatedBundleEventArgs e) {
            if (e.RelationType != RelationType.Upgrade)
                return;

            InstalledVersion = e.Version;

            // The same or a newer version installed leaves nothing to do.
            if (Version.TryParse(e.Version, out var installed) && Version.TryParse(BundleVersion, out var bundle) && installed >= bundle)
                _upToDate = true;
            else
                State = SetupState.Upgrade;
        }

        private void OnDetectPackageComplete(object? sender, DetectPackageCompleteEventArgs e) {
            if (e.State == PackageState.Present)
                State = SetupState.PackagePresent;
        }

        private void OnDetectComplete(object? sender, DetectCompleteEventArgs e) {
            if (e.Status != 0) {
                ShowError(e.Status);
                return;
            }

            // Started from "Apps & features" to remove or repair the client.
            if (_bootstrapper.Command.Action is LaunchAction.Uninstall or LaunchAction.Repair) {
                StartAction(_bootstrapper.Command.Action == LaunchAction.Uninstall ? SetupState.Uninstallation : SetupState.Repair);
                return;
            }

            if (_upToDate) {
                ShowMessage(Constants.ERROR_PAGE_TITLE_INFO, LanguageProvider.GetString(Constants.INFO_EVERYTHING_UP_TO_DATE), 0);
                return;
            }

            // The wizard waits on the index page for the user.
            _detected = true;
            if (!IsSilent)
                return;

            switch (State) {
                case SetupState.PackagePresent:
                    ShowMessage(Constants.ERROR_PAGE_TITLE_INFO, LanguageProvider.GetString(Constants.INFO_EVERYTHING_UP_TO_DATE), 0);
                    break;
                case SetupState.Installation when !Cli.AcceptLicenseAgreement:
                    ShowMessage(Constants.ERROR_PAGE_TITLE_ERROR, _errorHandler.GetErrorMessage(ERROR_CODE.ERROR_INSTALL_USEREXIT.ToString("x")), EXIT_USER_CANCELED);
                    break;
                default:
                    if (State == SetupState.Installation)
                        Report(Constants.LICENSE_AGREED);
                    StartAction(State);
                    break;
            }
        }

        private void OnPlanComplete(object? sender, PlanCompleteEventArgs e) {
            if (e.Status != 0) {
                ShowError(e.Status);
                return;
            }

            Engine.Apply(WindowHandle);
        }

        private void OnProgress(object? sender, ProgressEventArgs e) {
            if (Progress == 0 && e.OverallPercentage > 0)
                Report(LanguageProvider.GetString(Constants.PROGRESS_ISPROGRESSING));

            Progress = e.OverallPercentage;
        }

        private void OnApplyComplete(object? sender, ApplyCompleteEventArgs e) {
            var restart = e.Status == unchecked((int)ERROR_CODE.ERROR_SUCCESS_REBOOT_REQUIRED) || e.Status == unchecked((int)ERROR_CODE.ERROR_SUCCESS_REBOOT_INITIATED);
            if (e.Status != 0 && !restart) {
                ShowError(e.Status);
                return;
            }

            // The wait for the service must not hold up the engine's thread.
            Task.Run(() => {
                if (State == SetupState.Upgrade)
                    WriteUpdatedValue();

                WaitForService();
                Progress = 100;
                IsBusy = false;

                if (restart) {
                    ShowMessage(Constants.ERROR_PAGE_TITLE_INFO, LanguageProvider.GetString(MSG_CODE.RESTART_REQUIRED.ToString()), e.Status);
                    return;
                }

                Report(LanguageProvider.GetString(State switch {
                    SetupState.Installation => Constants.INSTALL_PROGRESS_INFO,
                    SetupState.Upgrade => Constants.UPGRADE_PROGRESS_INFO,
                    _ => Constants.MODIFY_PROGRESS_INFO
                }));
                _exitCode = 0;
                IsFinished = true;

                if (IsSilent)
                    Finish(0);
            });
        }

        private bool CanGoNext() {
            var index = Array.IndexOf(WIZARD_PAGES, CurrentPage);
            return _detected && !IsBusy && !IsError && index >= 0 && index < WIZARD_PAGES.Length - 1
                && (CurrentPage != SetupPage.LICENSE || LicenseAccepted)
                && (CurrentPage != SetupPage.PRIVACY || PrivacyAccepted);
        }

        /// <summary>
        /// From the index page an installed client of this version leads to repair and uninstall.
        /// </summary>
        private void GoNext() {
            if (CurrentPage == SetupPage.INDEX && State == SetupState.PackagePresent) {
                CurrentPage = SetupPage.MODIFY;
                return;
            }

            CurrentPage = WIZARD_PAGES[Array.IndexOf(WIZARD_PAGES, CurrentPage) + 1];
        }

        private bool CanGoBack() {
            return !IsBusy && !IsFinished && !IsError && CurrentPage != SetupPage.INDEX && CurrentPage != SetupPage.INSTALL;
        }

        private void GoBack() {
            CurrentPage = CurrentPage == SetupPage.MODIFY ? SetupPage.INDEX : WIZARD_PAGES[Array.IndexOf(WIZARD_PAGES, CurrentPage) - 1];
        }

        private bool CanInstall() {
            return !IsBusy && !IsFinished && LicenseAccepted && PrivacyAccepted && !IsEnrollmentInvalid;
        }

        private bool CanModify() {
            return !IsBusy && !IsFinished && State == SetupState.PackagePresent;
        }

        /// <summary>
        /// Plans the action; the engine's PlanComplete then applies it. The wizard refuses while
        /// the client runs.
        /// </summary>
        private void StartAction(SetupState action) {
            if (!IsSilent && Process.GetProcessesByName(Constants.PROCESSNAME).Length > 0) {
                ShowMessage(Constants.ERROR_PAGE_TITLE_WARN, LanguageProvider.GetString(Constants.CLIENT_RUNNING), EXIT_USER_CANCELED);
                return;
            }

            State = action;
            IsBusy = true;
            Progress = 0;
            StatusText = LanguageProvider.GetString(Constants.PROGRESS_ISPROGRESSING);
            CurrentPage = action is SetupState.Repair or SetupState.Uninstallation ? SetupPage.MODIFY : SetupPage.INSTALL;

            if (action is SetupState.Installation or SetupState.Upgrade)
                HandOnOptions();

            Engine.Plan(action switch {
                SetupState.Uninstallation => LaunchAction.Uninstall,
                SetupState.Repair => LaunchAction.Repair,
                _ => LaunchAction.Install
            });
        }

        /// <summary>
        /// Hands the enrollment profile and the options to the bundle's variables. A profile that
        /// is no Base64 is dropped with a message.
        /// </summary>
        private void HandOnOptions() {
            var profile = EnrollmentEnabled ? EnrollmentProfile.Trim() : string.Empty;
            if (profile.Length > 0 && !profile.IsBase64String()) {
                Report(LanguageProvider.GetString(MSG_CODE.ERROR_ENROLLMENT_FAILED.ToString()));
                profile = string.Empty;
            }

            Engine.SetVariableString(ENROLLMENT_PROFILE_VARIABLE, profile, false);
            Engine.SetVariableString(ENROLLMENT_FORCE_VARIABLE, Cli.EnrollmentForce ? "1" : "0", false);
            Engine.SetVariableString(IMPORT_AS_SYSTEM_CONNECTION_VARIABLE, ImportAsSystemConnection ? "1" : "0", false);
        }

        /// <summary>
        /// Marks the upgrade for the client: HKLM\SOFTWARE\&lt;product&gt;, value "Updated" = 1.
        /// </summary>
        private void WriteUpdatedValue() {
            try {
                using var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                    .CreateSubKey($@"{Constants.REG_KEY_BASE}\{Constants.PRODUCTNAME}", true);
                key.SetValue(Constants.UPDATE_VALUE, 1, RegistryValueKind.DWord);
            }
            catch (Exception e) {
                Engine.Log(LogLevel.Error, e.Message);
            }
        }

        /// <summary>
        /// Waits for the client's service to run after an install, or to stop after an uninstall.
        /// A service that is gone counts as stopped.
        /// </summary>
        private void WaitForService() {
            var uninstall = State == SetupState.Uninstallation;
            Report(LanguageProvider.GetString(uninstall ? Constants.WAITING_FOR_UNINSTALL : Constants.WAITING_FOR_SETUP));

            try {
                using var service = new ServiceController(Constants.SERVICENAME);
                service.WaitForStatus(uninstall ? ServiceControllerStatus.Stopped : ServiceControllerStatus.Running, SERVICE_TIMEOUT);
            }
            catch (Exception e) {
                Engine.Log(LogLevel.Error, e.Message);
            }
        }

        /// <summary>
        /// Formats the HRESULT as <see cref="ErrorHandler"/> keys it.
        /// </summary>
        private void ShowError(int status) {
            ShowMessage(Constants.ERROR_PAGE_TITLE_ERROR, _errorHandler.GetErrorMessage(((ERROR_CODE)unchecked((uint)status)).ToString("x")), status);
        }

        /// <summary>
        /// The error page with the title's key and the text; in silent mode the text goes to the
        /// console and the setup ends.
        /// </summary>
        private void ShowMessage(string titleKey, string message, int exitCode) {
            _exitCode = exitCode;
            IsBusy = false;
            Report(message);

            if (IsSilent) {
                Finish(exitCode);
                return;
            }

            ErrorTitle = LanguageProvider.GetString(titleKey);
            ErrorMessage = message;
            IsFinished = true;
            IsError = true;
        }

        /// <summary>
        /// The status line: shown on the page, written to the engine's log and, for whoever runs
        /// the setup silently, to the console.
        /// </summary>
        private void Report(string text) {
            StatusText = text;
            Engine.Log(LogLevel.Standard, text);
            if (IsSilent)
                Console.WriteLine(text);
        }

        private void Finish(int exitCode) {
            if (_ended)
                return;

            _ended = true;
            Finished?.Invoke(exitCode);
        }

        private bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null) {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private void OnPropertyChanged([CallerMemberName] string? propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
