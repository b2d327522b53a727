/*
 * Holds the worker's shared runtime state: settings, the active user, the connected client
 * process, internet status, update data and WSC health. Most setters raise a matching event. Log
 * entries live in three buffers: a live list capped by CheckLimitDTO, a cache that receives the
 * live list's overflow, and an unsaved list. The cache is handed out once by LogDataDTOList and
 * then cleared. LogsCount tracks stored rows separately and raises LogDelete once it reaches a
 * threshold.
 */
using Solvelia.SSLVPN.Worker.Aggregates;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Enumerations.Update;
using Solvelia.SSLVPN.Models.Settings;
using System.IO.Pipes;
using System.Diagnostics;
using Solvelia.SSLVPN.Verification;
using Solvelia.SSLVPN.DTOs.Update;
using System.Runtime.Versioning;
using Solvelia.SSLVPN.Models.System;
using Solvelia.SSLVPN.Logging.DTOs;

namespace Solvelia.SSLVPN.Worker.Stores;

[SupportedOSPlatform("Windows")]
internal class ServiceStore
{
    /// <summary>
    /// Threshold for LogsCount at which LogDelete fires.
    /// </summary>
    private const int MAX_ROWS_DB = 17000;
    /// <summary>
    /// Also the size at which CheckLimit trims the unsaved list.
    /// </summary>
    private const int DELETE_ROWS = 2000;

    private readonly SystemContext _systemInformation = new();
    private readonly List<LogDTO> _logDataDTOList = [];
    private List<LogDTO> _cacheLogDataDTOList = [];
    private readonly List<LogDTO> _unsavedLogDTO = [];
    private SystemSettings _systemSettings = new();
    private string _activeUser = string.Empty;

    private bool _clientIsConnected;
    private NetworkConnectivity _internetConnectivity = NetworkConnectivity.Disconnected;
    private UpdateOutputDTO? _updateData;
    private Process? _clientProcess;
    private LogDTO _lastLogData = new LogDTO();

    #region Events
    internal event EventHandler? VpnClientConnectedEvent;
    internal event EventHandler? SystemSettingsChangedEvent;
    internal event EventHandler? ActiveUserEvent;
    internal event EventHandler? ActiveUserChangedEvent;
    internal event EventHandler? InternetConnectivityEvent;
    internal event EventHandler? LogDataChangedEvent;
    internal event EventHandler? LogDataWasDeletedEvent;
    internal event EventHandler? WscProviderHealthChangedEvent;

    public event Action<int>? LogDelete;
    #endregion

    #region Properties
    internal SystemContext SystemInformation
    {
        get
        {
            return _systemInformation;
        }
    }

    internal SystemSettings SystemSettings
    {
        get
        {
            return _systemSettings;
        }
    }

    internal string ActiveUser
    {
        get
        {
            return _activeUser;
        }
    }

    internal bool ClientIsConnected
    {
        get
        {
            return _clientIsConnected;
        }
    }

    internal UpdateOutputDTO? UpdateData
    {
        get
        {
            return _updateData;
        }
    }

    internal Process? ClientProcess
    {
        get
        {
            return _clientProcess;
        }
    }

    internal NetworkConnectivity InternetConnectivity
    {
        get
        {
            return _internetConnectivity;
        }
    }

    /// <summary>
    /// Reading this property empties the cache, so cached entries are returned only to the first
    /// reader.
    /// </summary>
    internal List<LogDTO> LogDataDTOList => GetLogDataDTOList();

    internal List<LogDTO> UnsavedLogDataList => GetUnsavedLogDataList();

    internal LogDTO LastLogData => _lastLogData;

    internal int LogsCount { get; set; } = 0;

    #endregion
    private List<LogDTO> GetLogDataDTOList()
    {
        try
        {
            List<LogDTO> list = [];

            // Cache entries come first because they are older than the entries still in the live
            // list.
            list.AddRange(_cacheLogDataDTOList);
            list.AddRange(_logDataDTOList);

            _cacheLogDataDTOList.Clear();

            return [.. list];
        }
        catch
        {
            return [];
        }
    }
    private void CheckLimit()
    {
        // Example: when the unsaved list reaches 2000 entries, only the newest 1000 are kept.
        if (_unsavedLogDTO.Count >= DELETE_ROWS)
        {
            List<LogDTO> data = [.. _unsavedLogDTO];

            _unsavedLogDTO.Clear();

            _unsavedLogDTO.AddRange(data.TakeLast(1000));

            data.Clear();
        }
    }
    /// <summary>
    /// At 1000 entries, the older entries are moved into the cache and the newest 500 stay live. For
    /// example, 1000 entries become 500 live, with the older 500 in the cache.
    /// </summary>
    private void CheckLimitDTO()
    {
        // Any cache left unread is discarded here. For example, 1200 live entries become the
        // newest 500 live and the older 700 cached.
        if (_logDataDTOList.Count >= 1000)
        {
            _cacheLogDataDTOList.Clear();

            _cacheLogDataDTOList = [.. _logDataDTOList];

            _logDataDTOList.Clear();

            _logDataDTOList.AddRange(_cacheLogDataDTOList.TakeLast(500));

            _cacheLogDataDTOList.RemoveRange(_cacheLogDataDTOList.Count - 500, 500);
        }

    }

    private static IEnumerable<LogDTO> LimitList(IEnumerable<LogDTO> logDatas)
    {

        // Keeps the newest 1000 entries by dropping from the front; for example, 1200 entries lose
        // the first 200.
        List<LogDTO> savedLogData = [.. logDatas];

        while (savedLogData.Count > 1000)
        {
            savedLogData.RemoveAt(0);
        }
        return savedLogData;
    }

    private List<LogDTO> GetUnsavedLogDataList()
    {
        try
        {
            return [.. _unsavedLogDTO];
        }
        catch
        {
            return [];
        }
    }

    internal void InitializeSettings(SystemSettings systemSettings)
    {
        _systemSettings = systemSettings;
    }

    /// <summary>
    /// Replaces the live list with at most the newest 1000 entries; failures go to the callback and
    /// return false instead of throwing.
    /// </summary>
    internal bool InitializeLogData(IEnumerable<LogDTO> logData, Action<Exception>? action)
    {
        try
        {
            IEnumerable<LogDTO> savedLogData = LimitList([.. logData]);

            _logDataDTOList.Clear();
            _logDataDTOList.AddRange(savedLogData);
            return true;
        }
        catch (Exception ex)
        {
            action?.Invoke(ex);
            return false;
        }
    }

    /// <summary>
    /// Unlike the overload above, this raises LogDataWasDeletedEvent and lets exceptions propagate.
    /// </summary>
    internal ValueTask InitializeLogData(IEnumerable<LogDTO> logData)
    {
        IEnumerable<LogDTO> savedLogData = LimitList(logData);

        _logDataDTOList.Clear();
        _logDataDTOList.AddRange(savedLogData);
        LogDataWasDeletedEvent?.Invoke(this, EventArgs.Empty);
        return ValueTask.CompletedTask;
    }

    internal bool AppendLogDataList(IEnumerable<LogDTO> logDataList, Action<Exception>? action)
    {

        // A null list counts as success.
        if (logDataList is null)
        {
            return true;
        }

        try
        {
            // Appending also empties the unsaved list and then applies the live-list cap.
            _logDataDTOList.AddRange(logDataList);
            CleanUnsavedLogDataList();
            CheckLimitDTO();

            return true;
        }
        catch (Exception ex)
        {
            action?.Invoke(ex);
            return false;
        }
    }

    internal void AddLogDataDTO(LogDTO logDTO)
    {
        // The entry is recorded as the last one before the cap runs, so LastLogData holds it even
        // if it moves to the cache.
        _lastLogData = logDTO;
        _logDataDTOList.Add(logDTO);
        CheckLimitDTO();
        LogDataChangedEvent?.Invoke(this, EventArgs.Empty);
    }

    internal void AddUnsavedLogDTO(LogDTO logData)
    {
        _unsavedLogDTO.Add(logData);
        CheckLimit();
    }

    internal void CleanUnsavedLogDataList()
    {
        _unsavedLogDTO.Clear();
        UnsavedLogDataList.Clear();
    }

    internal void SetSystemSettings(SystemSettings systemSettings)
    {
        _systemSettings = systemSettings;
        SystemSettingsChangedEvent?.Invoke(this, EventArgs.Empty);
    }

    internal void SetActiveUser(string userName)
    {
        // The first name set raises ActiveUserEvent. A later, different name (case-sensitive
        // comparison) raises ActiveUserChangedEvent, and the same name raises nothing.
        if (string.IsNullOrEmpty(_activeUser))
        {
            _activeUser = userName;
            ActiveUserEvent?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            if (!userName.Equals(_activeUser))
            {
                _activeUser = userName;
                ActiveUserChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    internal void SetUpdateData(UpdateOutputDTO? updateDataDTO)
    {
        // The value is stored even when null; the event fires only when the status is Avaliable.
        _updateData = updateDataDTO;
        if (updateDataDTO is not null && updateDataDTO.Status == UpgradeStatus.Avaliable)
        {
            UpdateAvaliableEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    internal void SetClientProcess(NamedPipeServerStream? serverStream)
    {
        // A null stream marks the client as disconnected without raising any event.
        if (serverStream is null)
        {
            _clientProcess = null;
            _clientIsConnected = false;
            return;
        }

        Process? process = VerificationFactory.CreateIpc().GetNamedPipeClientProcess(serverStream);

        _clientProcess = process;
        // The client counts as connected only when the pipe's client process could be resolved;
        // only then are the uptime start and event set.
        _clientIsConnected = process is not null;

        if (_clientIsConnected)
        {
            _systemInformation.SetClientUptimeStart();
            VpnClientConnectedEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    internal void SetInternetStatus(NetworkConnectivity internetConnectivity)
    {
        // The event fires only on a real change of status.
        if (_internetConnectivity != internetConnectivity)
        {
            _internetConnectivity = internetConnectivity;
            InternetConnectivityEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    internal void SetChangedWscValue(Wsc wsc)
    {
        _systemInformation.WscInformations = wsc;
        WscProviderHealthChangedEvent?.Invoke(this, EventArgs.Empty);
    }

    internal event EventHandler? UpdateAvaliableEvent;
    /// <summary>
    /// Example: 16500 + 600 = 17100 reaches 17000, so the count drops to 15100 and LogDelete(2000)
    /// fires. A single call subtracts only once, however far past the limit the count is.
    /// </summary>
    public void UpdateServiceLogCount(int count)
    {
        LogsCount += count;

        if (LogsCount >= MAX_ROWS_DB)
        {
            LogsCount -= DELETE_ROWS;
            LogDelete?.Invoke(DELETE_ROWS);
        }
    }
}
