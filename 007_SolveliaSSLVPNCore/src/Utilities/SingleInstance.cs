using System.Windows.Threading;
using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Core.Utilities;

/// <summary>
/// Keeps one client per session: the first instance holds a named mutex and listens on a named
/// event, which a second instance sets before it exits, so the first one shows its window.
/// </summary>
public static class SingleInstance
{
    private const string MutexName = "Local\\Solvelia VPN Client";
    private const string EventName = "Local\\Solvelia VPN Client Show";

    /// <summary>
    /// Returns false when another instance holds the mutex; that instance is then asked to show
    /// its window and the mutex stays null.
    /// </summary>
    public static bool Create(ref Mutex? mutex)
    {
        Mutex created = new Mutex(true, MutexName, out bool createdNew);

        if (createdNew)
        {
            mutex = created;
            return true;
        }

        created.Dispose();

        if (EventWaitHandle.TryOpenExisting(EventName, out EventWaitHandle? showEvent))
        {
            using (showEvent)
            {
                showEvent.Set();
            }
        }

        return false;
    }

    /// <summary>
    /// Releases and closes the mutex taken by Create; a failure is only logged.
    /// </summary>
    public static void Release(ref Mutex? mutex, ILogger? logger)
    {
        if (mutex == null)
        {
            return;
        }

        try
        {
            mutex.ReleaseMutex();
        }
        catch (Exception ex)
        {
            logger?.LogWarning("Failed to release instance mutex, exception: '{ex}'", ex.Message);
        }
        finally
        {
            mutex.Dispose();
            mutex = null;
        }
    }

    /// <summary>
    /// Blocks and runs showWindow on the dispatcher each time a second instance starts. When the
    /// event cannot be opened (it belongs to an instance with other rights), showError runs
    /// instead.
    /// </summary>
    public static void Listen(Dispatcher dispatcher, Action? showWindow = null, Action? showError = null)
    {
        EventWaitHandle showEvent;

        try
        {
            showEvent = new EventWaitHandle(false, EventResetMode.AutoReset, EventName);
        }
        catch (Exception)
        {
            if (showError != null)
            {
                dispatcher.Invoke(showError);
            }
            return;
        }

        using (showEvent)
        {
            while (showEvent.WaitOne() && !dispatcher.HasShutdownStarted)
            {
                if (showWindow != null)
                {
                    dispatcher.Invoke(showWindow);
                }
            }
        }
    }
}
