using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Modals;

/// <summary>
/// Shows a reconnect countdown and runs CloseCommand when it reaches zero.
/// </summary>
internal class TimedErrorMessageModalVm : VmModalBase
{
    #region fields

    /// <summary>
    /// Counted down by one per tick. The text uses the Seconds component, not TotalSeconds, so a
    /// start value of 60 or more would display wrongly (60 shows as 0).
    /// </summary>
    private TimeSpan _remainingTime = TimeSpan.FromSeconds(10);

    private string _timerText = string.Empty;

    private DispatcherTimer? _timer;

    #endregion fields

    #region properties

    /// <summary>
    /// Gets the timer text.
    /// </summary>
    public string TimerText => _timerText;

    /// <summary>
    /// Gets the command.
    /// </summary>
    public ICommand CloseCommand { get; }

    #endregion properties

    #region constructor

    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="stateBase">Injected <see cref="StateBase" />.</param>
    /// <param name="closeCommand">Delegate used to create command.</param>
    public TimedErrorMessageModalVm(StateBase stateBase,
                                    CreateCommand closeCommand)
        : base(stateBase)
    {
        CloseCommand = closeCommand();

        StartTimer();
    }

    #endregion constructor

    #region methods

    /// <summary>
    /// Starts the stored <see cref="DispatcherTimer" /> for <see cref="IDisposable" />.
    /// </summary>
    private void StartTimer()
    {
        try
        {
            // The constructor sets the first text without a change notification. The view picks it
            // up when it first reads the binding.
            _timerText = ApplicationResourceExtension.GetErrorString(SSLVPN.Enumerations.ErrorCode.DIALOG_CLOSING_IN,
                                                                     _remainingTime.Seconds.ToString());
            // Background priority can delay ticks under load. The countdown counts ticks, not
            // wall-clock time.
            _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(1000),
                                         DispatcherPriority.Background,
                                         TimerCallback,
                                         Application.Current.Dispatcher);
            _timer.Start();
        }
        catch (Exception ex)
        {
            // On failure the exception text replaces the countdown, and the modal does not close
            // on its own.
            _timerText = ex.Message;
        }
    }

    private async void TimerCallback(object sender,
                                     EventArgs e)
    {
        await UpdateTimerTextAsync();
    }

    /// <summary>
    /// Updates the <see cref="TimerText"/>.
    /// </summary>
    /// <returns>A <see cref="ValueTask"/></returns>
    private async ValueTask UpdateTimerTextAsync()
    {
        if (_timer is not null)
        {
            // The text is built before the decrement. Ticks show 10, 9, ... 1, and the tenth tick
            // leaves 0 and closes, so "10" is visible for about two seconds.
            _timerText = ApplicationResourceExtension.GetErrorString(SSLVPN.Enumerations.ErrorCode.DIALOG_CLOSING_IN,
                                                                     _remainingTime.Seconds.ToString());
            _remainingTime -= TimeSpan.FromSeconds(1);
            OnPropertyChanged(nameof(TimerText));
        }

        await CheckTimeoutAsync();
    }

    /// <summary>
    /// Checks the timout and executes <see cref="CloseCommand" /> if it is <see langword="true" />.
    /// </summary>
    /// <returns>A <see cref="ValueTask" />.</returns>
    private async ValueTask CheckTimeoutAsync()
    {
        // Uses <= rather than ==, so the modal also closes if the count passes zero.
        if (_remainingTime <= TimeSpan.Zero)
        {
            // The timer stops before Execute so no further tick can run the close a second time.
            await DisposeTimersAsync();

            CloseCommand.Execute(null);
        }
    }

    /// <summary>
    /// Disposes the registered timer async.
    /// </summary>
    /// <returns>A <see cref="ValueTask" />.</returns>
    private ValueTask DisposeTimersAsync()
    {
        if (_timer is not null)
        {
            _timer.Stop();
            _timer = null;
        }

        // Always completes synchronously. The ValueTask only fits the awaiting callers.
        return ValueTask.CompletedTask;
    }

    /// <inheritdoc />
    public override async void Dispose()
    {
        // The await finishes synchronously, so base.Dispose runs before this method returns.
        await DisposeTimersAsync();
        base.Dispose();
    }

    #endregion methods
}
