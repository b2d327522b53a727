using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Internal class representing a command to show detailed information in the context menu.
/// </summary>
internal class ContextShowDetailsCommand : BaseCommand
{
  private readonly ApplicationStore _applicationStore;
  private readonly IConnectionStore _connectionsStore;
  private readonly ConnectionObject? _connectionObject;
  private readonly VmBase? _vmbase;
  private readonly INavigator _mainLayoutNavigator;
  private readonly IParameterNavigator<ConnectionObject> _parameterNavigator;

  /// <summary>
  /// Represents a constructor for the ContextShowDetailsCommand class.
  /// </summary>
  /// <param name="applicationStore">The application store.</param>
  /// <param name="connectionsStore">The connections store.</param>
  /// <param name="homePageCommandContexMenuContextWrapper">The home page command context menu context wrapper.ConnectionObject.</param>
  public ContextShowDetailsCommand(ApplicationStore applicationStore, IConnectionStore connectionsStore,
    HomePageCommandContexMenuContextWrapper homePageCommandContexMenuContextWrapper,
    INavigator mainLayoutNavigator, IParameterNavigator<ConnectionObject> parameterNavigator)
  {
    _applicationStore = applicationStore;
    _connectionsStore = connectionsStore;
    _connectionObject = homePageCommandContexMenuContextWrapper.ConnectionObject;
    _vmbase = homePageCommandContexMenuContextWrapper.VmBase;
    _mainLayoutNavigator = mainLayoutNavigator;
    _parameterNavigator = parameterNavigator;
  }

  /// <summary>
  /// Closes the context menu, checks for a valid connection, expands the application if it is collapsed and navigates to the connection details.
  /// </summary>
  /// <param name="parameter">The parameter.</param>
  /// <exception cref="System.ArgumentException">Failed connect</exception>
  public override async void Execute(object? parameter)
  {
    // The menu closes before the null check, so it is dismissed even when the command then throws.
    _vmbase!.ContextMenuIsOpen = false;

    // Check for exceptions
    if (_connectionObject is null)
    {
      // In an async void method this exception cannot be caught by the caller; it surfaces on the
      // dispatcher's unhandled exception path.
      throw new ArgumentException("Failed connect, connections was (null)");
    }

    // Check if applicationStore.IsCollapsed -> is true -> call ApplicationStore.ExpandApplicationAsync
    if (_applicationStore.IsCollapsed)
    {
      // The collapsed flag is cleared before the window grows again, so listeners see the expanded
      // state when the resize runs.
      await _applicationStore.SetCollapsedStateAsync(false);
      await _applicationStore.ExpandApplicationAsync();
    }

    // The selection is set first so the pages reached by the two navigations below read the chosen
    // connection.
    _connectionsStore.SelectedConnection = _connectionObject;
    // The main layout is shown before the detail page so the parameter navigation lands inside an
    // active layout.
    _mainLayoutNavigator.Navigate();
    _parameterNavigator.Navigate(_connectionObject);
  }
}
