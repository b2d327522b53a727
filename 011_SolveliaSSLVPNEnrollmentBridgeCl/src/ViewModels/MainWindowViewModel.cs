/*
 * Holds the bindable state of the main window for one enrollment run: status text, status colour,
 * result icon, spinner and icon visibility, and the OK button. Setting CommandStatus drives all of
 * it: brushes and geometries are looked up in the application resources by the enum's name, the
 * text is rewritten, and the spinner is swapped for the icon once the status is SUCCESS or FAILED.
 * Status changes come from PipeHandler.EnrollCommandReceived and from ConsoleLogger.ErrorEvent,
 * which forces FAILED, and both also enable the OK button. OK locks the text, raises the static
 * CloseEvent and triggers shutdown with code 2040.
 */
using System;
using System.Runtime.Versioning;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using Solvelia.SSLVPN.EnrollmentBridge.Core;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Handler;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;
using Solvelia.SSLVPN.EnrollmentBridge.Client.Commands;
using System.Windows;

namespace Solvelia.SSLVPN.EnrollmentBridge.Client.ViewModels
{
    [SupportedOSPlatform("windows")]
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        private readonly PipeHandler _pipeHandler;
        private string _commandTextStatus = string.Empty;
        /// <summary>
        /// This brush is replaced in the constructor, since InitStatus sets WAIT and that loads the
        /// WAIT brush from the resources.
        /// </summary>
        private SolidColorBrush _commandStatusColor = new(Color.FromRgb(20, 20, 20));
        private CommandStatusEnum _commandStatus;
        private ICommand? _detailsCommand;
        private ICommand? _okCommand;
        private Visibility? _loadingVisibility = Visibility.Visible;
        private Geometry? _statusSvg;
        private Visibility? _statusVisibility = Visibility.Collapsed;
        /// <summary>
        /// This flag flips on each Details click and starts as false.
        /// </summary>
        private bool _detailsAlreadyOn;
        private SolidColorBrush _okBtnColor = new(Colors.LightGray);
        /// <summary>
        /// The button stays disabled until a pipe status or a logged error arrives.
        /// </summary>
        private bool _okBtnEnabled;

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Because the event is static, handlers hear the OK click of any instance and stay
        /// attached until they are removed.
        /// </summary>
        public static event Action? CloseEvent;

        public CommandStatusEnum CommandStatus
        {
            get => _commandStatus;
            // Effects happen in this order: text, colour and icon first, then visibility, then the
            // change notification for CommandStatus itself.
            set
            {
                _commandStatus = value;
                UpdateCommandStatus(value);
                UpdateVisibility(value);
                OnPropertyChanged(nameof(CommandStatus));
            }
        }

        public string CommandTextStatus
        {
            get => _commandTextStatus;
            set
            {
                // Once the shutdown message is shown, later status updates are ignored so it
                // cannot be overwritten.
                if (_commandTextStatus == "The Application is shutting down...")
                    return;

                if (value == "The Application is shutting down...")
                {
                    _commandTextStatus = value;
                }
                else if (value == CommandStatusEnum.SUCCESS.ToString())
                {
                    _commandTextStatus = "VPN Client successfully enrolled";
                }
                else if (value == CommandStatusEnum.FAILED.ToString())
                {
                    _commandTextStatus = "Enrollment failed";
                }
                else
                {
                    _commandTextStatus = "Enrollment is in progress...";
                }
                OnPropertyChanged(nameof(CommandTextStatus));
            }
        }

        public SolidColorBrush CommandStatusColor
        {
            get => _commandStatusColor;
            set
            {
                _commandStatusColor = value;
                OnPropertyChanged(nameof(CommandStatusColor));
            }
        }

        public SolidColorBrush OkBtnColor
        {
            get => _okBtnColor;
            set
            {
                _okBtnColor = value;
                OnPropertyChanged(nameof(OkBtnColor));
            }
        }

        public bool OkBtnEnabled
        {
            get => _okBtnEnabled;
            set
            {
                _okBtnEnabled = value;
                OnPropertyChanged(nameof(OkBtnEnabled));
            }
        }

        /// <summary>
        /// Both commands are created lazily on first access and can always execute.
        /// </summary>
        public ICommand DetailsCommand => _detailsCommand ??= new RelayCommand(_ => true, _ => OnStatusDetailsButton());
        public ICommand OkCommand => _okCommand ??= new RelayCommand(_ => true, _ => OnOkButton());

        public Visibility? LoadingVisibility
        {
            get { return _loadingVisibility; }
            set
            {
                _loadingVisibility = value;
                OnPropertyChanged(nameof(LoadingVisibility));
            }
        }

        public Geometry? StatusSvg
        {
            get => _statusSvg;
            set
            {
                _statusSvg = value;
                OnPropertyChanged(nameof(StatusSvg));
            }
        }

        public Visibility? StatusVisibility
        {
            get => _statusVisibility;
            set
            {
                _statusVisibility = value;
                OnPropertyChanged(nameof(StatusVisibility));
            }
        }

        public MainWindowViewModel(PipeHandler pipeHandler)
        {
            _pipeHandler = pipeHandler;
            Initialization();
        }

        private void Initialization()
        {
            RegisterPipeHandlerEvents();
            InitStatus();
        }

        protected void OnPropertyChanged(string name) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private void InitStatus()
        {
            CommandStatus = CommandStatusEnum.WAIT;
        }


        private void UpdateCommandStatus(CommandStatusEnum enrollmentStatusEnum)
        {
            // The brush resource key is the enum name, for example "FAILED"; a missing key casts
            // to null, while a resource of another type throws InvalidCastException.
            CommandStatusColor = (SolidColorBrush)Application.Current.Resources[enrollmentStatusEnum.ToString()];
            CommandTextStatus = enrollmentStatusEnum.ToString();
            UpdateStatusSvg(enrollmentStatusEnum);
        }

        private void UpdateOkButton()
        {
            OkBtnColor = (SolidColorBrush)Application.Current.Resources["SOLVELIA_RED_NEW"];
            OkBtnEnabled = true;
        }

        private void UpdateStatusSvg(CommandStatusEnum enrollmentStatusEnum)
        {
            // The key is "Status" plus the enum name, for example "StatusSUCCESS". Other statuses
            // keep the previous geometry, which UpdateVisibility hides anyway.
            if (enrollmentStatusEnum == CommandStatusEnum.SUCCESS)
            {
                string resourceKey = "Status";
                resourceKey += enrollmentStatusEnum.ToString();

                StatusSvg = (Geometry)Application.Current.Resources[resourceKey];
            }
            else if (enrollmentStatusEnum == CommandStatusEnum.FAILED)
            {
                string resourceKey = "Status";
                resourceKey += enrollmentStatusEnum.ToString();

                StatusSvg = (Geometry)Application.Current.Resources[resourceKey];
            }
        }

        private void UpdateVisibility(CommandStatusEnum value)
        {
            // Only the two final states hide the spinner and show the result icon.
            if (value == CommandStatusEnum.SUCCESS || value == CommandStatusEnum.FAILED)
            {
                LoadingVisibility = Visibility.Collapsed;
                StatusVisibility = Visibility.Visible;
            }
            else
            {
                LoadingVisibility = Visibility.Visible;
                StatusVisibility = Visibility.Collapsed;
            }
        }

        private void RegisterPipeHandlerEvents()
        {
            _pipeHandler.EnrollCommandReceived += OnEnrollCommandReceived;
            ConsoleLogger.ErrorEvent += OnErrorEvent;
        }

        private void OnErrorEvent()
        {
            // Any logged error marks the enrollment as failed, whatever the pipe last reported.
            CommandStatus = CommandStatusEnum.FAILED;
            UpdateOkButton();
        }

        private void OnEnrollCommandReceived(CommandStatusEnum status)
        {
            CommandStatus = status;
            UpdateOkButton();
        }

        public void OnOkButton()
        {
            // The text is set first so it is locked before closing and shutdown begin.
            CommandTextStatus = "The Application is shutting down...";
            CloseEvent?.Invoke();
            ShutdownHandler.TriggerShutDownEvent("Confirmed enrollment state, closing application...", 2040);
        }

        public void OnStatusDetailsButton()
        {
            // The flag is passed before it flips, so successive clicks pass false, true, false and
            // so on, starting from false.
            ConsolePositionHandler.HideConsole(_detailsAlreadyOn);
            _detailsAlreadyOn = !_detailsAlreadyOn;
        }
    }
}
