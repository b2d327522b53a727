/*
 * Builds a delegate that takes an import page state and an exception and creates an import
 * command. The command is wired to the client logger and to connection and navigation context
 * wrappers, all obtained from the service provider.
 */
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Gui.Commands;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Logging.Loggers;
using System;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories;

internal static class ImportCommandFactory
{
    public static CreateCommand<ImportPageState> CreateImportCommand(IServiceProvider serviceProvider)
    {
        // The logger and both wrappers are obtained inside the lambda, so every call of the
        // delegate fetches them again rather than capturing them once when the factory runs.
        return new CreateCommand<ImportPageState>((importPageState, exception) =>
                new ImportCommand(serviceProvider.GetRequiredService<IClientLogger>(),
                importPageState,
                ImportCommandContextWrapperFactory.CreateImportCommandConnectionContextWrapper(serviceProvider),
                ImportCommandContextWrapperFactory.CreateImportCommandNavigationContextWrapper(serviceProvider),
                exception));
    }
}
