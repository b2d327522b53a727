namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Base for the asynchronous commands: any exception of <see cref="ExecuteAsync"/> goes to the
/// callback the view model gave. A command that waits for a later result sets
/// <see cref="Executing"/> meanwhile, which keeps it from running again.
/// </summary>
public abstract class BaseCommandAsync : BaseCommand
{
    private readonly Action<Exception> _exceptionCallback;
    private bool _executing;

    public bool Executing
    {
        get => _executing;
        set
        {
            _executing = value;
            OnCanExecuteChanged();
        }
    }

    protected BaseCommandAsync(Action<Exception> exceptionCallback)
    {
        _exceptionCallback = exceptionCallback;
    }

    public override bool CanExecute(object? parameter)
    {
        return !Executing && base.CanExecute(parameter);
    }

    public override async void Execute(object? parameter)
    {
        try
        {
            await ExecuteAsync(parameter);
        }
        catch (Exception ex)
        {
            _exceptionCallback?.Invoke(ex);
        }
    }

    protected abstract Task ExecuteAsync(object? parameter);
}
