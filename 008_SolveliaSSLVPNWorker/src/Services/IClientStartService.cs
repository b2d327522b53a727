using Solvelia.SSLVPN.Win32.Structs;

namespace Solvelia.SSLVPN.Worker.Services;

/// <summary>
/// Starts the client application for the active user.
/// </summary>
public interface IClientStartService
{
    PROCESS_INFORMATION Start();
}
