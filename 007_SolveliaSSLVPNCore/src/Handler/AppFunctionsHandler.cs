/*
 * Connects the client UI to a background service and to a separate enrollment program. It loads
 * the profile over a synchronous pipe, sends updater and log requests over an asynchronous pipe,
 * and starts the enrollment bridge with elevation. It also turns status values passed in by
 * callers into typed events. The four-argument constructor sets up both pipes; the two-argument
 * one switches to portable mode and leaves both pipes null, so methods that need a pipe do nothing
 * or only log an error. _profile is the shared state: LoadProfileAsync and SetProfileAsync replace
 * it, ApplyUnenrollment clears it, and each then raises its own event.
 */
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core.ComandLine;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Profiles;
using Solvelia.SSLVPN.RegistryProviders;
using System.Diagnostics;

namespace Solvelia.SSLVPN.Core.Handler
{
    internal class AppFunctionsHandler : IAppFunctionsHandler
    {
        private readonly IClientLogger? _logger;
        private readonly IClientRegistryProvider _clientRegistryProvider;
        private readonly IAsyncPipeHandler? _asyncPipeClient;
        private readonly IProtectionPipeHandler? _syncClientPipe;

        /// <summary>
        /// Holds the bridge process started most recently; each enrollment call overwrites it.
        /// </summary>
        private Process? _enrollmentProcess;
        private Profile? _profile;

        /// <summary>
        /// Stays Default unless the portable constructor changes it; IsPortable reads it.
        /// </summary>
        private readonly StartupType _startupType = StartupType.Default;

        public event Action<EnrollmentArgs>? EnrollmentSucceed;
        public event Action<EnrollmentArgs>? EnrollmentFailed;
        public event Action? EnrollmentProcessExited;
        public event Action<CloudConnectionArgs>? CloudStatusChanged;
        public event Action? ProfileChanged;
        public event Action? ProfileLoaded;
        public event Action<CloudConnectionArgs>? UnenrollmentApplied;
        public event Action<UpdaterStatusArgs>? UpdateAvailable;
        public event Action<UpdaterStatusArgs>? UpdateStarted;
        public event Action<UpdaterStatusArgs>? UpdateFailed;
        public event Action? WasUpdated;
        public event Action<Enumerations.NetworkConnectivity>? InternetConnectivityChanged;

        private bool IsPortable => _startupType == StartupType.Portable;
        public Profile? Profile => _profile;

        public AppFunctionsHandler(IClientLogger logger,
            IClientRegistryProvider clientRegistryProvider,
            IAsyncPipeHandler asyncPipe,
            IProtectionPipeHandler syncClientPipe)
        {
            _logger = logger;
            _clientRegistryProvider = clientRegistryProvider;
            _asyncPipeClient = asyncPipe;
            _syncClientPipe = syncClientPipe;
        }

        /// <summary>
        /// Portable mode: no pipe handlers are given, so _asyncPipeClient and _syncClientPipe stay
        /// null.
        /// </summary>
        public AppFunctionsHandler(IClientLogger logger,
            IClientRegistryProvider clientRegistryProvider)
        {
            _logger = logger;
            _clientRegistryProvider = clientRegistryProvider;
            _startupType = StartupType.Portable;
        }

        /// <summary>
        /// Removes every whitespace character and every double quote, so the token cannot split
        /// into several command-line arguments or break the quoting; for example ' "ab c" ' becomes
        /// 'abc'.
        /// </summary>
        private static string SanitizeToken(string token)
        {
            return new string(Array.FindAll(token.ToCharArray(), c => !char.IsWhiteSpace(c) && c != '"'));
        }

        /// <summary>
        /// Builds the launch without starting it. UseShellExecute with the runas verb asks Windows
        /// for elevation, and output redirection stays off because shell execution does not allow
        /// it. With token 'abc' the arguments are '/enroll abc /client'.
        /// </summary>
        private static Process CreateProcess(string token, string path)
        {
            return new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = Path.Combine(path, "Solvelia.SSLVPN.EnrollmentBridge.Client.exe"),
                    WorkingDirectory = path,
                    Arguments = "/enroll " + SanitizeToken(token) + " /client",
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    CreateNoWindow = true,
                    UseShellExecute = true,
                    Verb = "runas"
                }
            };
        }

        /// <summary>
        /// Same launch as CreateProcess with '/force' appended, e.g. '/enroll abc /client /force'.
        /// </summary>
        private static Process CreateForceProcess(string token, string path)
        {
            return new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = Path.Combine(path, "Solvelia.SSLVPN.EnrollmentBridge.Client.exe"),
                    WorkingDirectory = path,
                    Arguments = "/enroll " + SanitizeToken(token) + " /client /force",
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    CreateNoWindow = true,
                    UseShellExecute = true,
                    Verb = "runas"
                }
            };
        }

        /// <summary>
        /// Calls RegisterStartup(false) on the registry provider when the profile's startup setting
        /// is Aktivated or Deactivated; a null profile or any other value leaves the registry
        /// untouched.
        /// </summary>
        private void RegisterStartup()
        {
            if (_profile?.Settings.Startup == Profiles.Enumerations.SettingsType.Aktivated
                || _profile?.Settings.Startup == Profiles.Enumerations.SettingsType.Deactivated)
            {
                _clientRegistryProvider.RegisterStartup(false);
            }
        }

        /// <summary>
        /// Registry failures are logged as a warning and not rethrown, so LoadProfileAsync still
        /// goes on to raise ProfileLoaded.
        /// </summary>
        private async ValueTask MigrateClientStartupAsync()
        {
            try
            {
                RegisterStartup();
            }
            catch (Exception ex)
            {
                await _logger.LogWarning($"Failed migrate profile client startup, exception: '{ex.Message}'");
            }
        }

        public async ValueTask LoadProfileAsync()
        {
            // In portable mode the sync pipe is null, so _profile is set to null here.
            _profile = _syncClientPipe?.SendPipeCommand<Profile>(CommandTypes.CMD_LOAD_PROFILE, PayloadTypes.PROFILE, string.Empty);
            await MigrateClientStartupAsync();

            ProfileLoaded?.Invoke();
        }

        public Task RegisterInStartupAsync(bool isChecked)
        {
            // Passes the path of the running executable along with the flag.
            _clientRegistryProvider.RegisterStartup(isChecked, Environment.ProcessPath);
            return Task.CompletedTask;
        }

        public async Task StartUpdate()
        {
            if (_asyncPipeClient is not null)
            {
                await _asyncPipeClient.SendPipeCommand(CommandTypes.CMD_UPDATER_START_UPDATE, PayloadTypes.STRING, string.Empty);
            }
            else
            {
                await _logger.LogError("Failed sending update action to service, reason: 'Async pipe was not instantiated.'");
            }
        }

        private async Task ApplyEnrollmentDebugAsync(string token)
        {
            if (_asyncPipeClient is not null)
            {
                await _asyncPipeClient.SendPipeCommand(CommandTypes.CMD_ENROLLMENT_APPLY, PayloadTypes.STRING, token);
            }
            else
            {
                await _logger.LogError("Failed sending enrollment to service, reason: 'Async pipe was not instantiated.'");
            }
        }

        /// <summary>
        /// Starts the bridge with '/force' from a fixed folder under Program Files and waits for it
        /// to exit. Start failures, such as a declined elevation prompt, are only logged.
        /// EnrollmentProcessExited is raised after the try block on every path, success or failure.
        /// </summary>
        private async Task ApplyForceEnrollmentAsync(string token)
        {
            try
            {
                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                folderPath = Path.Combine(folderPath, @"Solvelia VPN Client\EnrollmentBridge");
                _enrollmentProcess = CreateForceProcess(token, folderPath);
                _enrollmentProcess.Start();
                _logger?.LogInformation("Started 'Solvelia VPN Enrollment Bidge' with forced Enrollment");
                await _enrollmentProcess.WaitForExitAsync();
            }
            catch (Exception ex)
            {
                _logger?.LogError($"Failed start enrollment bridge, exception: '{ex.Message}'.");
            }
            EnrollmentProcessExited?.Invoke();
        }

        /// <summary>
        /// Non-forced version of ApplyForceEnrollmentAsync, with the same folder, wait, logging and
        /// exit event.
        /// </summary>
        private async Task ApplyEnrollmentBridgeAsync(string tokenString)
        {
            try
            {
                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                folderPath = Path.Combine(folderPath, @"Solvelia VPN Client\EnrollmentBridge");
                _enrollmentProcess = CreateProcess(tokenString, folderPath);
                _enrollmentProcess.Start();
                _logger?.LogInformation("Started 'Solvelia VPN Enrollment Bidge'");
                await _enrollmentProcess.WaitForExitAsync();
            }
            catch (Exception ex)
            {
                _logger?.LogError($"Failed start enrollment bridge, exception: '{ex.Message}'.");
            }
            EnrollmentProcessExited?.Invoke();
        }

        private async Task ApplyEnrollmentAsync(string tokenString)
        {
            await ApplyEnrollmentBridgeAsync(tokenString);
        }

        /// <summary>
        /// A null or empty token raises EnrollmentFailed with UNENROLLED and ENROLLMENT_FAILED and
        /// starts no process. Otherwise force chooses the '/force' launch. The returned task
        /// completes only after the bridge exits or fails to start.
        /// </summary>
        public async Task ApplyEnrollmentTokenAsync(string tokenString, bool force)
        {
            if (string.IsNullOrEmpty(tokenString))
            {
                EnrollmentFailed?.Invoke(new EnrollmentArgs
                {
                    Status = Enumerations.Cloud.EnrollmentStatus.UNENROLLED,
                    ErrorCode = Enumerations.ErrorCode.ENROLLMENT_FAILED
                });
                return;
            }

            if (force)
            {
                await ApplyForceEnrollmentAsync(tokenString);
            }
            else
            {
                await ApplyEnrollmentAsync(tokenString);
            }
        }

        /// <summary>
        /// Tells the service over the async pipe that the user cancelled, with status Avaliable. If
        /// either dependency is null, only an error is logged.
        /// </summary>
        public async Task UpdateCanceled()
        {
            if (_clientRegistryProvider == null || _asyncPipeClient == null)
            {
                await _logger.LogError("Failed sending enrollment to service, reason: 'Async pipe was not instantiated.'");
            }
            else
            {
                await _logger.LogInfo("User canceled update, sending informations to service");
                await _asyncPipeClient.SendPipeCommand(CommandTypes.CMD_UPDATER_USER_CANCEL, PayloadTypes.UPDATER_STATUS, Enumerations.Update.UpgradeStatus.Avaliable);
            }
        }

        /// <summary>
        /// Portable mode returns before the pipe is used. Otherwise only the request is sent; this
        /// method returns no data.
        /// </summary>
        public async Task GetServiceLogDataAsync()
        {
            if (IsPortable)
            {
                return;
            }
            if (_asyncPipeClient is not null)
            {
                await _asyncPipeClient.SendPipeCommand(CommandTypes.CMD_GET_LOG_LIST, PayloadTypes.STRING, string.Empty);
            }
            else
            {
                await _logger.LogError("Failed sending get logs action, reason: 'Async pipe was not instantiated.'");
            }
        }

        /// <summary>
        /// Runs synchronously despite its name: it replaces the profile and raises ProfileChanged.
        /// </summary>
        public void SetProfileAsync(Profile profile)
        {
            _profile = profile;
            ProfileChanged?.Invoke();
        }

        /// <summary>
        /// Clears the profile before raising UnenrollmentApplied, so handlers see Profile as null.
        /// </summary>
        public void ApplyUnenrollment(CloudConnectionArgs args)
        {
            _profile = null;
            UnenrollmentApplied?.Invoke(args);
        }

        public void InvokeCloudStatusChanged(CloudConnectionArgs args)
        {
            CloudStatusChanged?.Invoke(args);
        }

        /// <summary>
        /// Raises an event with a new EnrollmentArgs whose ErrorCode depends on the status:
        /// ENROLLED gives ENROLLMENT_SUCCESS and UNENROLLED gives ENROLLMENT_FAILED. The incoming
        /// ErrorCode is dropped, and any other status raises nothing.
        /// </summary>
        public void SetEnrollment(EnrollmentArgs args)
        {
            switch (args.Status)
            {
                case Enumerations.Cloud.EnrollmentStatus.ENROLLED:
                    EnrollmentSucceed?.Invoke(new EnrollmentArgs
                    {
                        Status = args.Status,
                        ErrorCode = Enumerations.ErrorCode.ENROLLMENT_SUCCESS
                    });
                    break;
                case Enumerations.Cloud.EnrollmentStatus.UNENROLLED:
                    EnrollmentFailed?.Invoke(new EnrollmentArgs { Status = args.Status, ErrorCode = Enumerations.ErrorCode.ENROLLMENT_FAILED });
                    break;
            }
        }

        public void InvokeNetworkChanged(Enumerations.NetworkConnectivity connectivity)
        {
            InternetConnectivityChanged?.Invoke(connectivity);
        }

        /// <summary>
        /// Sends each updater status to its event: Avaliable, Failed and Progressing pass args on,
        /// Updated raises WasUpdated without args, and any other status is ignored.
        /// </summary>
        public void SetUpdaterStatus(UpdaterStatusArgs args)
        {
            switch (args.Status)
            {
                case Enumerations.Update.UpgradeStatus.Avaliable:
                    UpdateAvailable?.Invoke(args);
                    break;
                case Enumerations.Update.UpgradeStatus.Failed:
                    UpdateFailed?.Invoke(args);
                    break;
                case Enumerations.Update.UpgradeStatus.Progressing:
                    UpdateStarted?.Invoke(args);
                    break;
                case Enumerations.Update.UpgradeStatus.Updated:
                    WasUpdated?.Invoke();
                    break;
                default:
                    break;
            }
        }
    }
}
