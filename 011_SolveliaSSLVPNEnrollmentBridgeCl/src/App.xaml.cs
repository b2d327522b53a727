using System;
using System.Windows;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.EnrollmentBridge.Core;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Handler;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Utilities;
using Solvelia.SSLVPN.EnrollmentBridge.Client.Views;
using Solvelia.SSLVPN.EnrollmentBridge.Client.Factories;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;
using Solvelia.SSLVPN.EnrollmentBridge.Client.Views.DIalog;
using Solvelia.SSLVPN.EnrollmentBridge.Client.ViewModels.DIalog;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Client
{
    [SupportedOSPlatform("windows")]
    public partial class App : Application
    {
        private IHost? _host;
        private MainWindow? _mainWindow;
        private PipeHandler? _pipeHandler;
        /// <summary>
        /// This is set only when the console is used and stays null otherwise, hence the null
        /// handling where it is handed on or stopped.
        /// </summary>
        private ConsoleLogHandler? _consoleLogHandler;

        protected override void OnStartup(StartupEventArgs e)
        {
            // This runs before the admin check, so it is initialised even on starts that end
            // immediately.
            ShutdownHandler.Initialize();

            if (!IsRunningAsAdmin())
            {
                ConsoleLogger.LogErrorAndCloseApplication("Application is not running with administrator privileges. Try restarting as administrator", 1);
                // Shutdown is queued on the dispatcher rather than called inline, so it runs once
                // OnStartup has returned.
                Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    Current.Shutdown();
                }));
                return;
            }

            SingleInstanceHandler.HandleSingleInstance();

            // Startup stops here on null or empty arguments, or when the first argument is only
            // the scheme link with nothing after it.
            if (e.Args == null || e.Args.Length == 0 || e.Args[0] == "spvpnclient:///")
            {
                ConsoleLogger.LogErrorAndCloseApplication("No Arguments were given, please restart with arguemts", 1);
                return;
            }

            // InitializeStartup is async void, so this base call can run before token validation
            // and enrollment setup have finished.
            HandleStartupType(e.Args);
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (_host != null)
            {
                // This is resolved from the container instead of using _pipeHandler, so a handler
                // is disposed even if InitializeEnrollment never ran; whether it is the same
                // instance depends on how PipeHandler is registered.
                PipeHandler pipeHandler = _host.Services.GetRequiredService<PipeHandler>();
                pipeHandler.Dispose();
            }
            SingleInstanceHandler.Dispose();
            ConsolePositionHandler.HideConsole(false);


            // The call is null-conditional because console pipes exist only when UsesConsole was
            // set.
            _consoleLogHandler?.StopConsolePipes();
            base.OnExit(e);
        }

        // Handles the Start of the Application
        private void HandleCmdStartup(string[] args)
        {
            // Every command-line start uses both console flags, and only the non-silent path also
            // shows the WPF window; a silent start runs with the console alone and later gets the
            // silent console position.
            ArgumentHandler.UsesConsole = true;
            ArgumentHandler.UsesCmdConsole = true;

            // Call the argument converter to convert the args to the correct format
            if (ArgumentHandler.IsSilentStartup(args))
            {
                string[] convertedArgs = ArgumentHandler.HandleSilentCmdArgs(args);
                InitializeStartup(convertedArgs, CreateBuilder);
            }
            else
            {
                ArgumentHandler.UsesWpf = true;
                string[] convertedArgs = ArgumentHandler.HandleCmdArgs(args);
                InitializeStartup(convertedArgs, CreateBuilder);
            }
        }

        // Handles if its command is start
        private void HandleConsoleStartup(string[] args)
        {
            // A process start converts its arguments with HandleCmdArgs but sets no flags itself,
            // so UsesWpf and UsesConsole keep whatever values ArgumentHandler already holds.
            if (ArgumentHandler.IsProcessStart(args))
            {
                string[] convertedArgs = ArgumentHandler.HandleCmdArgs(args);
                InitializeStartup(convertedArgs, CreateBuilder);
            }
            else
                HandleCmdStartup(args);
        }

        // Handles the Start of the Application -> e.g. if its a link or a command
        private void HandleStartupType(string[] args)
        {

            // Only the first argument decides the start type, and OnStartup has already guaranteed
            // that it exists. A link start gets both the window and the console.
            if (ArgumentHandler.IsLinkStartup(args[0]))
            {
                ArgumentHandler.UsesWpf = true;
                ArgumentHandler.UsesConsole = true;

                string[] convertedArgs = ArgumentHandler.HandleUrlArgs(args);
                InitializeStartup(convertedArgs, CreateBuilder);
            }
            else
                HandleConsoleStartup(args);
        }

        /// <summary>
        /// The converters may return null, which ends startup through HandleInvalidArgs before any
        /// host is built.
        /// </summary>
        private async void InitializeStartup(string[]? args, Func<IHostBuilder> buildMethod)
        {
            if (args == null)
            {
                HandleInvalidArgs();
                return;
            }

            ArgumentHandler.StoreCommands(args);
            BuildHost(buildMethod);
            InitializeVisualOutput();

            if (ArgumentHandler.AppArgs == null)
            {
                ConsoleLogger.LogErrorAndCloseApplication("There are no arguments! shutting down", 1);
                return;
            }


            // Index 1 is read and may be overwritten, so AppArgs must hold at least two entries
            // here; when GetJwt returns null or empty, the raw argument is kept.
            var jwt = Base64JsonDecoder.GetJwt(ArgumentHandler.AppArgs[1]);
            if (!string.IsNullOrEmpty(jwt))
            {
                ArgumentHandler.AppArgs[1] = jwt;
            }

            // A forced enrollment skips HandleDevelopmentTest and token validation and goes
            // straight to the pipes.
            if (!ArgumentHandler.EnrollmenForce)
            {
                ArgumentHandler.HandleDevelopmentTest();
                // This passes the stored token: the decoded jwt when decoding succeeded, otherwise
                // the raw argument.
                if (await InitializeJwt(ArgumentHandler.AppArgs[1]))
                {
                    InitializeEnrollment();
                }
            }
            else
            {
                InitializeEnrollment();
            }
        }


        /// <summary>
        /// Returns true for a valid token, or when the user accepts an invalid one in the dialog.
        /// On refusal it triggers shutdown with code 4040 and returns false, so enrollment never
        /// starts.
        /// </summary>
        private async Task<bool> InitializeJwt(string enrollArg)
        {
            JwtInformation jwtInformation = await JwtDecoder.GetValidJwtInformation(enrollArg);

            if (!jwtInformation.IsValid)
            {
                bool result = ShowEnrollWarningDialog(jwtInformation);

                if (result)
                {
                    ConsoleLogger.LogInformation("Enrollment continued by user with invalid token.");
                    return true;
                }
                else
                {
                    ConsoleLogger.LogWarning("Enrollment canceled by user due to invalid jwt token, shutting down application...");
                    ShutdownHandler.TriggerShutDownEvent("Closing application due to invalid token", 4040);
                    return false;
                }
            }
            return true;
        }

        private bool ShowEnrollWarningDialog(JwtInformation jwtInformation)
        {
            // Without a host no dialog can be resolved, and this false result makes InitializeJwt
            // treat the token as refused.
            if (_host == null)
            {
                return false;
            }

            EnrollmentInformationDialog dialog = _host.Services.GetRequiredService<EnrollmentInformationDialog>();
            EnrollmentInformationDialogViewModel viewModel = _host.Services.GetRequiredService<EnrollmentInformationDialogViewModel>();

            // The dialog is owned by the main window only when that window is shown (WPF refuses
            // an owner never shown); otherwise it is centred on the screen.
            if (ArgumentHandler.UsesWpf)
            {
                dialog.Owner = _mainWindow;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            viewModel.SetHost(_host);
            viewModel.SetInformation(jwtInformation);

            bool result = false;
            // Invoke runs ShowDialog on the UI thread and blocks until the dialog closes;
            // ShowDialog returns a nullable bool, so null and false both count as refusal.
            Current.Dispatcher.Invoke(() =>
            {
                result = dialog.ShowDialog() == true;
            });
            return result;
        }

        private void BuildHost(Func<IHostBuilder> buildMethod)
        {
            IHostBuilder builder = buildMethod.Invoke();
            _host = builder.Build();
        }

        private static void HandleInvalidArgs()
        {
            ConsoleLogger.LogInvalidArgs("Invalid arguments, shutting down");
        }

        /// <summary>
        /// Uses the default host builder with the client's services registered by
        /// ClientFactory.ConfigureServices.
        /// </summary>
        private static IHostBuilder CreateBuilder()
        {
            return Host.CreateDefaultBuilder().ConfigureServices(ClientFactory.ConfigureServices);
        }

        // Creates the WPF Window and shows it
        private async void InitializeVisualOutput()
        {
            if (_host == null)
            {
                ConsoleLogger.LogErrorAndCloseApplication("Host couldn't be initialized, closing application", 1);
                return;
            }

            if (ArgumentHandler.UsesWpf)
            {
                _mainWindow = _host.Services.GetRequiredService<MainWindow>();
                // Show comes before Init because WindowInteropHelper.Handle is zero until the
                // window has a native handle.
                _mainWindow.Show();
                _mainWindow.Init();
            }

            if (ArgumentHandler.UsesConsole)
            {
                _consoleLogHandler = _host.Services.GetRequiredService<ConsoleLogHandler>();
                // Because this method is async void, control returns to InitializeStartup here, so
                // the argument and token steps can proceed before the console pipes are running
                // and before the handle and position below are set.
                await _consoleLogHandler.StartConsolePipes();
            }

            // This receives null when the console is not used.
            ShutdownHandler.SetConsoleLogHandler(_consoleLogHandler);
            // The window is resolved again even without WPF; when UsesWpf is false, this method
            // never showed or initialised it, so its WpfHandle still holds the field's default.
            _mainWindow = _host.Services.GetRequiredService<MainWindow>();

            ConsolePositionHandler.InitWpfHandle(_mainWindow.WpfHandle);

            // Only starts without the window reposition the console.
            if (!ArgumentHandler.UsesWpf)
            {
                ConsolePositionHandler.SetSilentConsolePosition();
            }

            ConsoleLogger.LogInformation("Successfully Initialized Enrollment Bridge");
        }

        /// <summary>
        /// Any exception while reading the Windows identity counts as not being an administrator,
        /// which ends startup.
        /// </summary>
        private static bool IsRunningAsAdmin()
        {
            try
            {
                using System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
                System.Security.Principal.WindowsPrincipal principal = new(identity);
                return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
            catch
            {
                return false;
            }
        }

        // Connects the Enrollment Pipes
        private void InitializeEnrollment()
        {
            if (_host == null)
            {
                ConsoleLogger.LogErrorAndCloseApplication("Host is null, kinda impossible to reach this state", 1);
                return;
            }

            _pipeHandler = _host.Services.GetRequiredService<PipeHandler>();
            // The handler is registered with ShutdownHandler after Startup, so a later shutdown
            // can reach the running pipe handler.
            _pipeHandler.Startup();
            ShutdownHandler.SetPipeHandler(_pipeHandler);


            ConsoleLogger.LogInformation("Initilized Enrollment Pipe, trying to connect to Service");
        }
    }
}
