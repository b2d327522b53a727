namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories;

using Commands.TrayIcon;
using ContextWrapperFactories;
using Core;
using Core.Aggregates;
using Core.Stores;
using Delegates;
using Microsoft.Extensions.DependencyInjection;
using Pages.TrayIcon;
using Stores;

/// <summary>
///  CommandFactory for TrayIcon-ContextMenu commands
/// </summary>
internal static class TrayIconCommandFactory
{
    /// <summary>
    /// Create connect command for TrayICon-ContextMenu entries.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>
    ///   <see cref="Create"/>
    /// </returns>
    public static CreateCommand<CustomTrayIconContextMenuVm, ConnectionObject> CreateTrayIconConnectComand(IServiceProvider serviceProvider)
    {
        // The delegate receives the view model, the target connection and a third argument from
        // its caller. The connection and that argument go straight through to the command.
        return new CreateCommand<CustomTrayIconContextMenuVm, ConnectionObject>((viewmodel, connection, excpetion) =>
        {
            // Both context wrappers are built anew on every invocation, so each connect command
            // gets its own holders, resolved from serviceProvider at that moment.
            return new TrayIconConnectCommand(viewmodel, TrayIconCommandContextWrapperFactory.CreateTrayIconCommandConnectionContextWrapper(serviceProvider), connection, TrayIconCommandContextWrapperFactory.CreateTrayIconCommandNavigationContextWrapper(serviceProvider), excpetion);
        });
    }

    /// <summary>
    /// Create disconnect command for TrayICon-ContextMenu entries.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>
    ///  <see cref="Create"/>
    /// </returns>
    public static CreateCommand<CustomTrayIconContextMenuVm, ConnectionObject> CreateTrayIconDisconnectComand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<CustomTrayIconContextMenuVm, ConnectionObject>((viewmodel, connection, excpetion) =>
        {
            // Disconnect resolves IConnectionHandler directly rather than through a connection
            // context wrapper.
            return new TrayIconDisconnectCommand(viewmodel, serviceProvider.GetRequiredService<IConnectionHandler>(), connection, excpetion);
        });
    }

    /// <summary>
    /// Create close command for TrayIcon-ContextMenu entries.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>
    ///  <see cref="Create"/>
    /// </returns>
    public static CreateCommand<CustomTrayIconContextMenuVm> CreateTrayIconCloseCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<CustomTrayIconContextMenuVm>((viewmodel, exception) =>
        {
            // Close takes both ApplicationStore and IConnectionStore, while show and hide take
            // ApplicationStore only. A missing registration of either throws when the delegate
            // runs.
            return new TrayIconCloseCommand(serviceProvider.GetRequiredService<ApplicationStore>(), serviceProvider.GetRequiredService<IConnectionStore>(), viewmodel);
        });
    }

    /// <summary>
    /// Create show command for TrayICON-ContextMenu entries.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>
    ///  <see cref="Create"/>
    /// </returns>
    public static CreateCommand<CustomTrayIconContextMenuVm> CreateTrayIconShowCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<CustomTrayIconContextMenuVm>((viewmodel, exception) =>
        {
            // Show and hide share the same argument order: view model first, then
            // ApplicationStore.
            return new TrayIconShowCommand(viewmodel, serviceProvider.GetRequiredService<ApplicationStore>());
        });
    }

    /// <summary>
    /// Create hide command for TrayIcon-ContextMenu entries.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>
    ///  <see cref="Create"/>
    /// </returns>
    public static CreateCommand<CustomTrayIconContextMenuVm> CreateTrayIconHideCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand<CustomTrayIconContextMenuVm>((viewmodel, exception) =>
        {
            return new TrayIconHideCommand(viewmodel, serviceProvider.GetRequiredService<ApplicationStore>());
        });
    }
}
