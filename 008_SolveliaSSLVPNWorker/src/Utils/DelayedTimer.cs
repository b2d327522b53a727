/*
 * Runs the action given at construction once, delaySeconds after Start, then disposes its timer.
 * Stop also clears the action, so a stopped instance does nothing when started again.
 */
namespace Solvelia.SSLVPN.Worker.Utils;

public class DelayedTimer
{
    private Timer? _timer;
    private Action? _action;

    public DelayedTimer(Action? action)
    {
        _action = action;
    }

    private void TimerCallback(object? state)
    {
        _action?.Invoke();
        _timer?.Dispose();
        _timer = null;
    }

    public void Start(int delaySeconds)
    {
        var delay = TimeSpan.FromSeconds(delaySeconds);
        _timer = new Timer(TimerCallback, null, (long) delay.TotalMilliseconds, Timeout.Infinite);
    }

    public void Stop()
    {
        if (_timer != null)
        {
            _action = null;
            _timer?.Dispose();
            _timer = null;
        }
    }
}
