using System.Runtime.Versioning;
using System.Windows.Input;

namespace Solvelia.SSLVPN.EnrollmentBridge.Client.Commands;

[SupportedOSPlatform("Windows")]
public class RelayCommand : ICommand
{
    private readonly Predicate<object>? _canExecute;
    private readonly Action<object?> _execute;

    /// <summary>
    /// Re-query is tied to WPF's CommandManager, so CanExecute is re-evaluated on its global input
    /// events.
    /// </summary>
    public event EventHandler? CanExecuteChanged {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    public RelayCommand(Predicate<object>? canExecute, Action<object?> execute)
    {
        _canExecute = canExecute;
        _execute = execute;
    }

    /// <summary>
    /// The predicate may be null; a command built with a null canExecute can always execute.
    /// </summary>
    public bool CanExecute(object? parameter) => _canExecute?.Invoke(parameter!) ?? true;
    public void Execute(object? parameter) => _execute(parameter);
}
