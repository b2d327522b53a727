using Solvelia.SSLVPN.Win32.WTS;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Local;

/// <summary>
/// Follows the user of the active console session through WTS. A user appearing raises
/// ActiveUserConnectedEvent; a different user (or none) replacing a known one raises
/// ActiveUserChangedEvent first.
/// </summary>
[SupportedOSPlatform("Windows")]
internal class UserLocator : IDisposable
{
    private static readonly TimeSpan Interval = TimeSpan.FromSeconds(5);

    private readonly Timer _timer;
    private string _activeUser = string.Empty;
    private int _checking;

    internal event Action<string>? ActiveUserConnectedEvent;
    internal event Action<string>? ActiveUserChangedEvent;

    /// <summary>
    /// The first check runs one second after construction, so the worker has subscribed by then.
    /// </summary>
    public UserLocator()
    {
        _timer = new Timer(_ => CheckActiveUser(), null, TimeSpan.FromSeconds(1), Interval);
    }

    private static string ReadActiveUser()
    {
        try
        {
            using IWtsService wtsService = WtsServiceFactory.Create();
            return wtsService.GetActiveSession() == -1 ? string.Empty : wtsService.GetUserNameFromSession() ?? string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    private void CheckActiveUser()
    {
        // A slow WTS call must not let two checks overlap.
        if (Interlocked.Exchange(ref _checking, 1) == 1)
        {
            return;
        }

        try
        {
            string userName = ReadActiveUser();
            if (string.Equals(userName, _activeUser, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            string previousUser = _activeUser;
            _activeUser = userName;

            if (!string.IsNullOrEmpty(previousUser))
            {
                ActiveUserChangedEvent?.Invoke(userName);
            }
            if (!string.IsNullOrEmpty(userName))
            {
                ActiveUserConnectedEvent?.Invoke(userName);
            }
        }
        finally
        {
            Interlocked.Exchange(ref _checking, 0);
        }
    }

    public void Dispose()
    {
        _timer.Dispose();
    }
}
