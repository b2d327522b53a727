/*
 * Carries out the client actions "state", "close", "open" and "update" for the desktop VPN client.
 * Manage matches the action string exactly and case-sensitively. The first three actions require
 * an active Windows session with a user name and throw NO_ACTIVE_SESSION otherwise, while update
 * skips that check. Open launches the client through a start service. Close and update send a
 * graceful-shutdown command over the pipe. State combines a process-name lookup with the store's
 * ClientIsConnected flag. Any other action throws ACTION_NOT_SUPPORTED.
 */
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Client;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Win32.WTS;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Services;
using Solvelia.SSLVPN.Worker.Stores;
using System.Diagnostics;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Managers;

[SupportedOSPlatform("Windows")]
internal class ClientActionsManager : ManagerBase
{
    private readonly IServiceLogger _logger;
    private readonly IWtsService _wtsService;
    private readonly IClientStartService _clientStartService;
    private readonly ServiceStore _serviceStore;
    private readonly AsyncPipeHandler _asyncPipeHandler;
    private readonly UpdateHandler _updateHandler;
    /// <summary>
    /// -1 means no session. Initialize overwrites this with the active session id on every state,
    /// close or open action.
    /// </summary>
    private int _sessionId = -1;

    public ClientActionsManager(IServiceLogger logger, ServiceStore serviceStore, AsyncPipeHandler asyncPipeHandler, UpdateHandler updateHandler) : base(serviceStore)
    {
        _logger = logger;
        _clientStartService = ClientStartServiceFactory.Create(logger);
        _serviceStore = serviceStore;
        _asyncPipeHandler = asyncPipeHandler;
        _wtsService = WtsServiceFactory.Create();
        _updateHandler = updateHandler;
    }

    private static bool CheckRunningClientProcess()
    {
        // Only exactly one matching process counts as running, so zero instances or several
        // instances both yield false.
        Process[] processes = Process.GetProcessesByName("Solvelia VPN Client");

        return processes != null && processes.Length == 1;
    }
    private ClientActionResponseDTO GetClientState()
    {
        return new ClientActionResponseDTO
        {
            State = CheckRunningClientProcess() && _serviceStore.ClientIsConnected ? "OPEN" : "CLOSED"
        };
    }
    private async ValueTask<ClientActionResponseDTO> StartClientAsync()
    {
        await _logger.LogInfo("Starting Solvelia VPN Client", "");

        ClientActionResponseDTO clientActionResponseDTO = new ClientActionResponseDTO();

        Win32.Structs.PROCESS_INFORMATION process = _clientStartService.Start();

        // OPEN depends only on Start returning a non-zero process handle. The success message is
        // logged whether or not that is the case.
        clientActionResponseDTO.State = process.hProcess != IntPtr.Zero ? "OPEN" : "CLOSED";
        await _logger.LogInfo("Successfully started Solvelia VPN Client", "");

        return clientActionResponseDTO;
    }
    private async Task<ClientActionResponseDTO> UpdateClient()
    {
        await _logger.LogInfo("Starting client update therfore client will be closed if connected to service", "");

        // The shutdown command is sent only while the store holds a client process. The update
        // then starts with true, and the response is always "UPDATE".
        if (_serviceStore.ClientProcess != null)
        {
            await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_GRACEFULL_SHUTDOWN, PayloadTypes.INT_32, 1);
        }

        await _updateHandler.StartUpdateAsync(true);

        ClientActionResponseDTO clientActionResponseDTO = new ClientActionResponseDTO
        {
            State = "UPDATE"
        };

        return clientActionResponseDTO;
    }
    private async Task<ClientActionResponseDTO> StopClientAsync()
    {
        await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_GRACEFULL_SHUTDOWN, PayloadTypes.INT_32, 1);

        // Waits at most 5000 ms and discards the result. The state is then read from
        // ClientIsConnected, so a client that exits slowly still reports OPEN.
        _ = _serviceStore.ClientProcess?.WaitForExit(5000);

        return new ClientActionResponseDTO
        {
            State = _serviceStore.ClientIsConnected ? "OPEN" : "CLOSED"
        };
    }
    private void Initialize()
    {
        // Two checks must both pass: the session must have a user name, and the active session id
        // must not be -1.
        if (string.IsNullOrEmpty(_wtsService.GetUserNameFromSession()))
        {
            throw new InvalidOperationException("NO_ACTIVE_SESSION");
        }

        _sessionId = _wtsService.GetActiveSession();
        if (_sessionId == -1)
        {
            throw new InvalidOperationException("NO_ACTIVE_SESSION");
        }
    }
    public async Task<ClientActionResponseDTO> Manage(string action)
    {
        if (action.Equals("state", StringComparison.Ordinal))
        {
            Initialize();
            return GetClientState();
        }
        if (action.Equals("close", StringComparison.Ordinal))
        {
            Initialize();
            return await StopClientAsync();
        }
        if (action.Equals("open", StringComparison.Ordinal))
        {
            Initialize();
            return await StartClientAsync();
        }
        if (action.Equals("update", StringComparison.Ordinal))
        {
            return await UpdateClient();
        }

        throw new InvalidOperationException("ACTION_NOT_SUPPORTED");
    }
}
