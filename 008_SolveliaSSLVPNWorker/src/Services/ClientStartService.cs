/*
 * Launches the VPN client for the user of the active Windows session. Start stores the session's
 * user name and session id in fields and throws InvalidOperationException when either is missing.
 * It then passes the user name through StartClientProcess to StartClient. StartClient reads the
 * stored session id to get that user's token and starts the client in the user's working
 * directory. Start must run first, because StartClient depends on the session id it sets.
 */
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Win32.Processes;
using Solvelia.SSLVPN.Win32.Structs;
using Solvelia.SSLVPN.Win32.WTS;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Worker.Services;

internal class ClientStartService : IClientStartService
{
    private readonly ILogger _logger;
    private readonly IWtsService _wtsService;
    private string _activeUser;
    /// <summary>
    /// Holds -1 until Start finds an active session, and Start rejects -1, so StartClient never
    /// sees it.
    /// </summary>
    private int _sessionId;

    public ClientStartService(ILogger logger)
    {
        _logger = logger;
        _wtsService = WtsServiceFactory.Create();
        _activeUser = string.Empty;
        _sessionId = -1;
    }

    /// <summary>
    /// Calls to this method are compiled in only when the RELEASE symbol is defined; otherwise
    /// StartClientProcess gets back an untouched default PROCESS_INFORMATION.
    /// </summary>
    [Conditional("RELEASE")]
    private void StartClient(string activeUsername, ref PROCESS_INFORMATION information)
    {
        // The token comes from the session id that Start stored, not from the user name argument.
        nint token = _wtsService.GetUserToken(_sessionId);

        using (IProcessService processService = ProcessServiceFactory.Create())
        {
            string workingDirectory = UserDirLocatorExtension.UserWorkingDir(activeUsername);
            _logger.LogInformation(13001, "Working directory of starting Solvelia VPN Client, dir: '{workingDir}'", workingDirectory);
            information = processService.StartClient(token, workingDirectory,
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Solvelia VPN Client", "Solvelia VPN Client.exe"));
        }
    }

    /// <summary>
    /// Calls to this method are compiled in only under the DEBUG symbol; it runs the client with
    /// the current process's own token instead of a session user's token.
    /// </summary>
    [Conditional("DEBUG")]
    private void StartClientDebug(string activeUsername, ref PROCESS_INFORMATION information)
    {
        using IProcessService processService = ProcessServiceFactory.Create();


        nint token = processService.GetCurrentProcessToken();

        string workingDirectory = UserDirLocatorExtension.UserWorkingDir(activeUsername);
        _logger.LogInformation(13001, "Working directory of starting Solvelia VPN Client, dir: '{workingDir}'", workingDirectory);

        // If the current directory has no parent, the path is built on an empty string and so
        // becomes relative.
        string clientPath = Path.Combine(Directory.GetParent(Environment.CurrentDirectory)?.FullName ?? string.Empty, "Solvelia.SSLVPN.AppStart\\bin\\x64\\Debug\\net8.0-windows\\win-x64\\Solvelia VPN Client.exe");
        information = processService.StartClientDebug(workingDirectory, clientPath);
    }

    private PROCESS_INFORMATION StartClientProcess(string activeUsername)
    {
        // This default value is what Start returns when StartClient is compiled out.
        PROCESS_INFORMATION information = new();
        StartClient(activeUsername, ref information);

        return information;
    }

    public PROCESS_INFORMATION Start()
    {
        // The user name is checked before the session id; both failures throw the same message.
        _activeUser = _wtsService.GetUserNameFromSession() ?? string.Empty;
        if (string.IsNullOrEmpty(_activeUser))
        {
            throw new InvalidOperationException("NO_ACTIVE_SESSION");
        }

        _sessionId = _wtsService.GetActiveSession();
        if (_sessionId == -1)
        {
            throw new InvalidOperationException("NO_ACTIVE_SESSION");
        }

        return StartClientProcess(_activeUser);
    }
}
