using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Delegates;

/// <summary>
/// Represents a command that can be executed without any parameters.
/// </summary>
/// <returns>The command.</returns>
internal delegate ICommand CreateCommand();

/// <summary>
/// Internal delegate for creating a command.
/// </summary>
/// <typeparam name="TObject">The type of the object.</typeparam>
/// <param name="object">The object.</param>
/// <param name="exceptionCallback">The exception callback.</param>
/// <returns>The created ICommand instance.</returns>
internal delegate ICommand CreateCommand<TObject>(TObject @object, Action<Exception> exceptionCallback);

/// <summary>
/// Represents a delegate for creating a command with a view model, an object, and an exception callback.
/// </summary>
/// <typeparam name="TViewModel">The type of the view model.</typeparam>
/// <typeparam name="TObject">The type of the object.</typeparam>
/// <param name="viewModel">The view model.</param>
/// <param name="object">The object.</param>
/// <param name="exceptionCallback">The exception callback.</param>
/// <returns>The created command.</returns>
internal delegate ICommand CreateCommand<TViewModel, TObject>(TViewModel viewModel, TObject @object, Action<Exception> exceptionCallback);
