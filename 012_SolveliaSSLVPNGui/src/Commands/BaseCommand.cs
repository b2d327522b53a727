using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Commands;

/// <summary>
/// Base for the synchronous commands; executable unless a subclass says otherwise.
/// </summary>
public abstract class BaseCommand : ICommand
{
    public event EventHandler? CanExecuteChanged;

    public virtual bool CanExecute(object? parameter)
    {
        return true;
    }

    public abstract void Execute(object? parameter);

    protected void OnCanExecuteChanged()
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
