using Microsoft.Extensions.DependencyInjection;

using Solvelia.SSLVPN.Gui.Commands.Closing;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Stores;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories;

/// <summary>
/// Factory class for creating close commands.
/// </summary>
static class CloseCommandFactory
{
    /// <summary>
    /// Creates a delegate that produces a new ShutdownCommand.
    /// </summary>
    /// <returns>A delegate that creates a new ShutdownCommand.</returns>
    public static CreateCommand CreateShutdownComand()
    {
        // Returns a factory rather than a command, so each invocation yields a fresh
        // ShutdownCommand with no dependencies.
        return new CreateCommand(delegate
        {
            return new ShutdownCommand();
        });
    }

    /// <summary>
    /// Returns a factory that creates a HideCommand on each call.
    /// </summary>
    public static CreateCommand CreateHideCommand(IServiceProvider serviceProvider)
    {
        // The store is resolved on each invocation, not when the factory is created, so a missing
        // registration only fails when the delegate runs.
        return new CreateCommand(delegate
        {
            return new Commands.HideCommand(serviceProvider.GetRequiredService<ApplicationStore>());
        });
    }
}
