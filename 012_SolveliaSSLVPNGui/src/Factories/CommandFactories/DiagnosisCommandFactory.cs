/*
 * Supplies delegates that build diagnosis commands for a ConnectionObject, plus a command that
 * navigates the main layout back to the home page. Services are resolved inside each delegate, so
 * nothing is fetched until a command is requested.
 */
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Commands;
using Solvelia.SSLVPN.Gui.Commands.Home;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Cloud;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Logging.Loggers;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories
{
    internal static class DiagnosisCommandFactory
    {
        public static CreateCommand<ConnectionObject> CreateDiagnosisCommand(IServiceProvider serviceProvider)
        {
            // Regular diagnosis goes through IAsyncPipeHandler, while the portable variant below
            // uses IDiagnosisHandler. Both pass the connection object and the exception argument
            // through as received.
            return new((connectionObject, exception) =>
                new DiagnosisCommand(serviceProvider.GetRequiredService<IAsyncPipeHandler>(),
                                            connectionObject,
                                            exception)
            );
        }

        public static CreateCommand<ConnectionObject> CreatePortablDiagnosisCommand(IServiceProvider serviceProvider)
        {
            return new((connectionObject, exception) =>
                new Commands.Portable.PortableDiagnosisCommand(serviceProvider.GetRequiredService<IDiagnosisHandler>(),
                                            connectionObject,
                                            exception)
            );
        }

        public static CreateCommand CreateNavigateHomePageCommand(IServiceProvider serviceProvider)
        {
            return new(() =>
            {
                // Targets HomePageVm in the main layout rather than a tab or a modal.
                return new NavigateCommand(NavigatorFactory.CreateMainLayoutNavigator<HomePageVm>(serviceProvider));
            });
        }
    }
}
