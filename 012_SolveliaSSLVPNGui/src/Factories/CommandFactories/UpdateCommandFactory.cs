namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories;

using Commands.Update;
using Core;
using Delegates;
using Microsoft.Extensions.DependencyInjection;
using Stores;

/// <summary>
///  CommandFactory for UpdateCommands
/// </summary>
internal static class UpdateCommandFactory
{
    /// <summary>
    /// Creates execute Update Commands
    /// </summary>
    /// <param name="serviceProvider">ServiceProvider</param>
    /// <returns>CreateCommand</returns>
    public static CreateCommand CreateExecuteUpdateCommand(IServiceProvider serviceProvider)
    {
        // The argument order here is handler, then store, and CloseUpdateCommand below takes them
        // the other way round. Both services are resolved only when the delegate runs.
        return new CreateCommand(() => new ExecuteUpdateCommand(
            serviceProvider.GetRequiredService<IAppFunctionsHandler>(),
            serviceProvider.GetRequiredService<ApplicationStore>()));
    }

    /// <summary>
    /// Creates close Update Commands <see cref="CloseUpdateCommand"/>.
    /// </summary>
    /// <param name="serviceProvider">ServiceProvider</param>
    /// <returns>CreateCommand</returns>
    public static CreateCommand CreateCloseUpdateDialogCommand(IServiceProvider serviceProvider)
    {
        return new CreateCommand(() => new CloseUpdateCommand(serviceProvider.GetRequiredService<ApplicationStore>(),
              serviceProvider.GetRequiredService<IAppFunctionsHandler>()));
    }
}
