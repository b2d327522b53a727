using Solvelia.SSLVPN.Win32.Structs;

namespace Solvelia.SSLVPN.Win32.WTS;

public interface IWtsService : IDisposable
{
    /// <summary>
    /// The primary token of the session's user; released when the service is disposed.
    /// </summary>
    IntPtr GetUserToken(int sessionId);

    /// <summary>
    /// Id of the first active session, or -1.
    /// </summary>
    int GetActiveSession();

    /// <summary>
    /// User name of the first active session.
    /// </summary>
    string GetUserNameFromSession();

    /// <summary>
    /// The SID and domain of the named account.
    /// </summary>
    USER_INFO GetUserInfo(string userName);
}
