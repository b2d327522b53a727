/*
 * Runs the updater without a window and reports through the log. After the registry is
 * initialized, it subscribes to the update service's events and starts a check. An available
 * update either ends the run or, with Upgrade set, starts the update, and a success or error event
 * ends it too. Every ending goes through CloseApplication, which writes the service state as JSON
 * and shuts the application down. Dispose removes the event handlers.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Registry;
using Solvelia.AutoUpdater.Core.Services;
using Solvelia.AutoUpdater.Core.Services.Files;
using System.Windows;

namespace Solvelia.AutoUpdater.AppStart.Initializers
{
    internal class SilentInitializer : IInitializer
    {
        private readonly IUpdateService _updateService;
        private readonly IFileService _fileService;
        private readonly IRegistryProvider _registryProvider;

        private CliOptions CliOptions { get; }

        public SilentInitializer(IHost host, CliOptions cliOptions)
        {
            _updateService = host.Services.GetRequiredService<IUpdateService>();
            _fileService = host.Services.GetRequiredService<IFileService>();
            _registryProvider = host.Services.GetRequiredService<IRegistryProvider>();
            CliOptions = cliOptions;
        }

        private void RegisterEvents()
        {
            _updateService.UpdateAvaliableEvent += OnUpdateAvaliable;
            _updateService.UpdateProgressEvent += OnUpdateProgress;
            _updateService.UpdateSuccessEvent += OnUpdateSuccess;
            _updateService.UpdateErrorEvent += OnUpdateError;
        }

        private void UnregisterEvents()
        {
            _updateService.UpdateAvaliableEvent -= OnUpdateAvaliable;
            _updateService.UpdateProgressEvent -= OnUpdateProgress;
            _updateService.UpdateSuccessEvent -= OnUpdateSuccess;
            _updateService.UpdateErrorEvent -= OnUpdateError;
        }

        private string CreateOutputJson()
        {
            return JsonConvert.SerializeObject(new ProcessOutputObject(_updateService.UpdateData,
                _updateService.CurrentUpdaterStatus,
                _updateService.UpdateVersion,
                _updateService.LastMessage));
        }

        /// <summary>
        /// If serialization throws, the message is logged and an empty string is returned, so
        /// CloseApplication carries on with empty output instead of failing before shutdown.
        /// </summary>
        private string TryCreateOutput()
        {
            try
            {
                return CreateOutputJson();
            }
            catch(Exception ex)
            {
                LoggingExtension.WriteError(ex.Message);
                return string.Empty;
            }
        }

        private void WriteUpdateDataErrorCallback(Exception exception)
        {
            LoggingExtension.WriteError(exception.Message);
        }

        /// <summary>
        /// The output goes to the error log for Error and to the information log for UpToDate or
        /// UpdateAvaliable. For Success it is also written to the registry, with a callback that
        /// logs write failures. Any other status writes nothing, but shutdown still happens.
        /// </summary>
        private void CloseApplication()
        {
            var status = _updateService.CurrentUpdaterStatus;

            if (status == UpdaterStatus.Error)
            {
                LoggingExtension.WriteError(TryCreateOutput());
            }
            else if (status == UpdaterStatus.UpToDate || status == UpdaterStatus.UpdateAvaliable)
            {
                LoggingExtension.WriteInformation(TryCreateOutput());
            }
            else if (status == UpdaterStatus.Success)
            {
                var output = TryCreateOutput();
                LoggingExtension.WriteInformation(output);
                _registryProvider.WriteUpdateData(output, new Action<Exception>(WriteUpdateDataErrorCallback));
            }

            // Shutdown runs through the application's dispatcher, so it executes on the UI thread
            // whichever thread raised the update event.
            Application.Current.Dispatcher.Invoke(Application.Current.Shutdown);
        }

        private async void OnUpdateAvaliable()
        {
            // Without Upgrade, the run only reports that an update is available and exits. With
            // it, the later success or error event ends the run.
            if (!CliOptions.Upgrade)
            {
                CloseApplication();
                return;
            }

            await _updateService.ExecuteUpdateAsync();
        }

        private void OnUpdateProgress(double progress)
        {
            // For example, a progress of 42.5 is written as "Progress: 42.50", followed by the
            // service's last message.
            if (CliOptions.ProgressOutput)
            {
                LoggingExtension.WriteInformation($"Progress: {progress:F2}");
                LoggingExtension.WriteInformation(_updateService.LastMessage);
            }
        }

        private void OnUpdateSuccess()
        {
            CloseApplication();
        }

        private void OnUpdateError()
        {
            CloseApplication();
        }

        public async void Initialize()
        {
            _registryProvider.Initialize();

            // Handlers are attached before the check starts, so no event raised by the check is
            // missed.
            RegisterEvents();

            await _updateService.CheckForUpdatesAsync();
        }

        public void Dispose()
        {
            UnregisterEvents();
        }
    }
}
