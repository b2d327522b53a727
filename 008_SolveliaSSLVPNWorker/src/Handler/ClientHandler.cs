/*
 * Forwards state changes from the worker's stores, logger, diagnosis handler and old-client
 * uninstaller to the connected app, turning each event into one pipe command with a matching
 * payload type. The constructor subscribes the handlers and DisposeAsync removes the same set, so
 * the two lists must stay paired. Each handler is async void, so the code raising an event does
 * not wait for the pipe send to finish. When the app connects, it is sent the current system
 * settings and cloud status so it starts from the worker's present state.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Enumerations.Cloud;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.Local;
using Solvelia.SSLVPN.Worker.Stores;

namespace Solvelia.SSLVPN.Worker.Handler;

[SupportedOSPlatform("Windows")]
internal class ClientHandler : HandlerBase
{
    private readonly IServiceLogger _serviceLogger;
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly ServiceStore _serviceStore;
    private readonly CloudStore _cloudStore;
    private readonly OldClientUninstaller _oldClientUninstaller;
    private readonly IDiagnosisHandler _diagnosisHandler;

    /// <summary>
    /// Subscriptions are made as the last step, after all fields are assigned, so any handler that
    /// runs finds them set.
    /// </summary>
    public ClientHandler(IServiceLogger serviceLogger, CloudStore cloudStore, ServiceStore serviceStore,
        ConnectionStore connectionStore, AsyncPipeHandler asyncPipeHandler, OldClientUninstaller oldClientUninstaller,
        IDiagnosisHandler diagnosisHandler)
        : base(serviceStore, connectionStore)
    {
        _serviceLogger = serviceLogger;
        _asyncPipeHandler = asyncPipeHandler;
        _serviceStore = serviceStore;
        _cloudStore = cloudStore;
        _oldClientUninstaller = oldClientUninstaller;
        _diagnosisHandler = diagnosisHandler;
        RegisterEvents();
    }

    /// <summary>
    /// Attaches thirteen handlers. Any handler added here needs a matching removal in
    /// UnRegisterEvents, or the publisher keeps a reference to this instance and keeps calling it
    /// after disposal.
    /// </summary>
    private void RegisterEvents()
    {
        _asyncPipeHandler.ClientConnected += OnClientConnected;
        _serviceStore.LogDataChangedEvent += OnLogDataChangedEvent;
        _serviceStore.InternetConnectivityEvent += OnInternetConnectivity;
        _serviceStore.SystemSettingsChangedEvent += OnSystemSettingsChanged;
        _diagnosisHandler.DiagnosisResultEvent += OnDiagnosisResult;
        _serviceStore.LogDataWasDeletedEvent += OnLogDataWasDeletedEvent;
        _oldClientUninstaller.UninstallFailedEvent += OnUninstallFailed;
        _oldClientUninstaller.UninstallCompletedEvent += OnUninstallCompleted;
        _oldClientUninstaller.UninstallProgressEvent += OnUninstallProgress;
        _cloudStore.EnrollmentProfileChanged += OnEnrollmentProfileChanged;
        _cloudStore.EnrollmentApplyFailed += OnEnrollmentApplayFailed;
        _cloudStore.CloudStatusChanged += OnCloudStatusChanged;
        _serviceLogger.LogDataAdded += OnLogDataAdded;
    }

    private void UnRegisterEvents()
    {
        _asyncPipeHandler.ClientConnected -= OnClientConnected;
        _serviceStore.LogDataChangedEvent -= OnLogDataChangedEvent;
        _serviceStore.InternetConnectivityEvent -= OnInternetConnectivity;
        _serviceStore.SystemSettingsChangedEvent -= OnSystemSettingsChanged;
        _diagnosisHandler.DiagnosisResultEvent -= OnDiagnosisResult;
        _serviceStore.LogDataWasDeletedEvent -= OnLogDataWasDeletedEvent;
        _oldClientUninstaller.UninstallFailedEvent -= OnUninstallFailed;
        _oldClientUninstaller.UninstallCompletedEvent -= OnUninstallCompleted;
        _oldClientUninstaller.UninstallProgressEvent -= OnUninstallProgress;
        _cloudStore.EnrollmentProfileChanged -= OnEnrollmentProfileChanged;
        _cloudStore.EnrollmentApplyFailed -= OnEnrollmentApplayFailed;
        _cloudStore.CloudStatusChanged -= OnCloudStatusChanged;
        _serviceLogger.LogDataAdded -= OnLogDataAdded;
    }

    /// <summary>
    /// The service log count goes up by one only after the send completes. If the send throws, the
    /// count is left unchanged.
    /// </summary>
    private async void OnLogDataAdded(LogDTO dto)
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_LOG_UPDATE, PayloadTypes.LOG_DATA, dto);
        _serviceStore.UpdateServiceLogCount(1);
    }

    /// <summary>
    /// A profile change is reported as a successful enrollment. The failure path in
    /// OnEnrollmentApplayFailed uses the same command with UNENROLLED and ENROLLMENT_FAILED, so the
    /// app tells the two apart only by the payload.
    /// </summary>
    private async void OnEnrollmentProfileChanged()
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_ENROLLMENT_APPLY, PayloadTypes.ENROLLMENT_ARGS, new EnrollmentArgs
        {
            Status = EnrollmentStatus.ENROLLED,
            ErrorCode = ErrorCode.SUCCESS
        });
    }

    /// <summary>
    /// After a deletion, the whole remaining list is sent with CMD_LOG_SET to replace the app's
    /// view, instead of a single entry as CMD_LOG_UPDATE sends.
    /// </summary>
    private async void OnLogDataWasDeletedEvent(object? sender, EventArgs e)
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_LOG_SET,
            PayloadTypes.LOG_DATA_LIST, LogDataDTOs);
    }

    private async void OnEnrollmentApplayFailed()
    {
        await _asyncPipeHandler.SendPipeCommandAsync(
            CommandTypes.CMD_ENROLLMENT_APPLY,
            PayloadTypes.ENROLLMENT_ARGS, new EnrollmentArgs
            {
                Status = EnrollmentStatus.UNENROLLED,
                ErrorCode = ErrorCode.ENROLLMENT_FAILED
            });
    }

    /// <summary>
    /// The context is converted when the handler runs, so the app gets the status as it is at that
    /// moment.
    /// </summary>
    private async void OnCloudStatusChanged()
    {
        await _asyncPipeHandler.SendPipeCommandAsync(
            CommandTypes.CMD_CLOUD_STATUS_CHANGED,
            PayloadTypes.CLOUD_STATUS_ARGS,
            _cloudStore.Context.ToCloudArgs());
    }

    /// <summary>
    /// The message type and text from the uninstaller are passed through unchanged inside
    /// OldClientUninstallArgs.
    /// </summary>
    private async void OnUninstallProgress(OldClientUninstallMessageType uninstallMessageType, string msg)
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_UNINSTALL_PROGRESS,
            PayloadTypes.OLD_CLIENT_UNINSTALL_ARGS, new OldClientUninstallArgs
            {
                UninstallMessageType = uninstallMessageType,
                AdditionalInfo = msg
            });
    }

    /// <summary>
    /// Completion and failure carry no data of their own. The command type alone tells the app the
    /// outcome.
    /// </summary>
    private async void OnUninstallCompleted()
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_UNINSTALL_COMPLETE,
            PayloadTypes.STRING, string.Empty);
    }

    private async void OnUninstallFailed()
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_UNINSTALL_FAILED,
            PayloadTypes.STRING, string.Empty);
    }

    /// <summary>
    /// The two sends run in sequence, so the app receives the settings before the cloud status.
    /// </summary>
    private async void OnClientConnected()
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_SET_SYSTEM_SETTINGS,
            PayloadTypes.SETTINGS_SYSTEM, Settings.ToDTO());

        await _asyncPipeHandler.SendPipeCommandAsync(
            CommandTypes.CMD_CLOUD_STATUS_CHANGED,
            PayloadTypes.CLOUD_STATUS_ARGS,
            _cloudStore.Context.ToCloudArgs());
    }

    /// <summary>
    /// Unlike OnLogDataAdded, this sends LastLogDataDTO instead of an event argument and does not
    /// change the service log count.
    /// </summary>
    private async void OnLogDataChangedEvent(object? sender, EventArgs args)
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_LOG_UPDATE,
            PayloadTypes.LOG_DATA, LastLogDataDTO);
    }

    /// <summary>
    /// Each diagnosis step's result goes to the app as it arrives.
    /// </summary>
    private async void OnDiagnosisResult(object? sender, Models.DiagnosisResult diagnosisResult)
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_DIAGNOSIS_RESULT,
            PayloadTypes.DIAGNOSIS_RESULT, diagnosisResult);
    }

    /// <summary>
    /// Sends the same settings message as the first step of OnClientConnected.
    /// </summary>
    private async void OnSystemSettingsChanged(object? sender, EventArgs args)
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_SET_SYSTEM_SETTINGS,
            PayloadTypes.SETTINGS_SYSTEM, Settings.ToDTO());
    }

    /// <summary>
    /// Reads the current InternetConnectivity from the store, because the event args carry no
    /// value.
    /// </summary>
    private async void OnInternetConnectivity(object? sender, EventArgs args)
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_INTERNET_CONNECTIVITY,
            PayloadTypes.INTERNET_CONNECTIVITY, _serviceStore.InternetConnectivity);
    }

    /// <summary>
    /// Only removes the event subscriptions and finishes synchronously. It does not dispose the
    /// pipe handler or the stores.
    /// </summary>
    public Task DisposeAsync()
    {
        UnRegisterEvents();
        return Task.CompletedTask;
    }
}
