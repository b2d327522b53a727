/*
 * Runs only the latest action passed to Debounce, once, after the interval passes with no newer
 * call. Each call disposes the pending timer and starts a fresh one-shot timer. With a 300 ms
 * interval, calls at 0 ms and 200 ms run only the second action, near 500 ms.
 */
namespace Solvelia.SSLVPN.Worker.Utils;

public class Debouncer
{
    private Timer? _timer;
    private Action? _debouncedAction;

    private readonly int _dueTime;
    private readonly object _lockObject = new();

    public Debouncer(int intervalInMilliseconds)
    {
        _dueTime = intervalInMilliseconds;
    }

    private void DebounceAction(Action action)
    {
        lock (_lockObject)
        {
            _debouncedAction = action;
            _timer?.Change(Timeout.Infinite, Timeout.Infinite);
            _timer?.Dispose();
            _timer = null;
        }

        _timer = new Timer(OnDebounceTimerElapsed, null, _dueTime, Timeout.Infinite);
    }

    private void OnDebounceTimerElapsed(object? state)
    {
        Action? actionToExecute = null;
        Timer? elapsedTimer = null;
        lock (_lockObject)
        {
            // Action and timer are taken and cleared under the lock, and the action runs outside
            // it, so it can call Debounce again without blocking on the lock.
            actionToExecute = _debouncedAction;
            _debouncedAction = null;
            elapsedTimer = _timer;
            _timer = null;
        }

        actionToExecute?.Invoke();

        elapsedTimer?.Dispose();
    }

    public void Debounce(Action action)
    {
        DebounceAction(action);
    }
}
