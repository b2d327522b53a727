/*
 * Adapts two delegates to WPF's ICommand. CanExecute and Execute hand the parameter straight to
 * the predicate and the action. Handlers for CanExecuteChanged are attached to
 * CommandManager.RequerySuggested, so WPF re-queries the enabled state itself.
 */
using System.Windows.Input;

namespace Solvelia.SSLVPN.CustomBootstrapper.Commands {
    public class RelayCommand : ICommand {
        private readonly Predicate<object>  _canExecute;
        private readonly Action<object>     _execute;

        public event EventHandler? CanExecuteChanged {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// Takes the predicate first and the action second, which is the reverse of the order in
        /// which the members are used.
        /// </summary>
        public RelayCommand (Predicate<object> canExecute, Action<object> execute) {
            _canExecute = canExecute;
            _execute = execute;
        }

        public bool CanExecute (object parameter) {
            return _canExecute.Invoke(parameter);
        }

        public void Execute (object parameter) {
            _execute.Invoke(parameter);
        }
    }
}
