/*
 * Builds the delegates the GUI uses to create portable-mode commands, each bound to the given
 * service provider. Every factory method returns a CreateCommand lambda instead of a command.
 * Services, navigators and context wrappers are therefore resolved, and a new command is
 * constructed, only when that delegate runs, and again on each run. The generic variants receive a
 * state object and an exception-named argument and hand them to the command or its context
 * wrapper.
 */
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core.Portable.DbContexts;
using Solvelia.SSLVPN.Core.Portable.Data;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Commands;
using Solvelia.SSLVPN.Gui.Commands.Portable;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapperFactories;
using Solvelia.SSLVPN.Gui.Pages.Portable;
using Solvelia.SSLVPN.Gui.Pages.Portable.Steps;
using Solvelia.SSLVPN.Gui.States;
using System;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories
{
    internal static class PortableCommandFactory
    {
        /// <summary>
        /// Creates command to skip the first set up steps
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public static CreateCommand CreateFirstStartPageSkipCommand(IServiceProvider serviceProvider)
        {
            // The lookups sit inside the lambda, so GetRequiredService throws only when the
            // command is created, and only if IPortableStore or IPortableDbContextFactory is not
            // registered.
            return new(() =>
            {
                return new PortableSkipCommand(
                    serviceProvider.GetRequiredService<IPortableStore>(),
                    serviceProvider.GetRequiredService<IPortableDbContextFactory>(),
                    NavigatorFactory.CreateMainLayoutNavigator<Pages.Home.HomePageVm>(serviceProvider),
                    NavigatorFactory.CreateLocalConnectionImportModalNavigator(serviceProvider)
                    );
            });
        }

        /// <summary>
        /// Crates command to skip at the portable header
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public static CreateCommand<MigrationStepsControlState> CreatePortableMigrationHeaderXCommand(IServiceProvider serviceProvider)
        {
            // Takes a migration step state but builds exactly the same skip command as the
            // first-start page. Closing the migration header therefore navigates the same way, to
            // the home page and the local connection import modal.
            return new CreateCommand<MigrationStepsControlState>((migrationStepsControlState, excpetion) =>
            {
                return new PortableSkipCommand(
                     serviceProvider.GetRequiredService<IPortableStore>(),
                     serviceProvider.GetRequiredService<IPortableDbContextFactory>(),
                     NavigatorFactory.CreateMainLayoutNavigator<Pages.Home.HomePageVm>(serviceProvider),
                     NavigatorFactory.CreateLocalConnectionImportModalNavigator(serviceProvider)
                    );
            });
        }

        /// <summary>
        /// Creates the command to equal next but with steps navigator
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public static CreateCommand CreateFirstStartPageNextCommand(IServiceProvider serviceProvider)
        {
            return new(() =>
            {
                // Next only navigates and builds no command of its own. The steps navigator opens
                // on CreatePasswordControlVm, so creating a password is the step that follows the
                // start page.
                return new NavigateCommand(NavigatorFactory.CreatePortableFirstStartStepsNavigator<CreatePasswordControlVm>(serviceProvider));
            });
        }

        public static CreateCommand<CreatePasswordControlVm> CreatePortableCreatePasswordCommand(IServiceProvider serviceProvider)
        {
            // The exception argument goes into the password context wrapper, not the command,
            // while the view model is handed to the command directly. The command also gets both
            // the password-created completed navigator and the import modal navigator.
            return new((passwordControlVm, exception) =>
            {
                return new PortableCreatePasswordCommand(
                    PortbaleCommandContextWrapperFactory.CreatePortableCommandPasswordBaseContextWrapper(serviceProvider, exception),
                    passwordControlVm,
                    NavigatorFactory.CreatePasswordCreatedCompletedNavigator(serviceProvider),
                    NavigatorFactory.CreateLocalConnectionImportModalNavigator(serviceProvider)
                    );
            });
        }

        public static CreateCommand<AppPasswordModalVm> CreatePasswordSubmitCommand(IServiceProvider serviceProvider)
        {
            // Submitting reuses the same password context wrapper as password creation and adds
            // the app settings service. The view model is passed last, as
            // PortablePasswordSubmitCommand's parameter order requires.
            return new CreateCommand<AppPasswordModalVm>((vm, exception) =>
            {
                return new PortablePasswordSubmitCommand(
                    serviceProvider.GetRequiredService<IDbAppSettingsService>(),
                    PortbaleCommandContextWrapperFactory.CreatePortableCommandPasswordBaseContextWrapper(serviceProvider, exception),
                    NavigatorFactory.CreatePasswordSubmitNavigator(serviceProvider),
                    vm
                    );
            });
        }

        public static CreateCommand<HomePageState> CreatePortableImportLocalConnectionsCommand(IServiceProvider serviceProvider,
            bool isImport)
        {
            // The lambda captures isImport when the factory method runs, so every delegate
            // returned by one call builds commands with that same value. Here the exception is
            // passed straight to the command, next to separate connection and import context
            // wrappers.
            return new CreateCommand<HomePageState>((state, exception) =>
            {
                return new PortableImportLocalConnectionsCommand(
                    PortbaleCommandContextWrapperFactory.CreatePortbaleCommandConnectionContextWrapper(serviceProvider),
                    PortbaleCommandContextWrapperFactory.CreatePortableCommandImportContextWrapper(serviceProvider),
                    exception,
                    NavigatorFactory.CreatePasswordCreatedCompletedNavigator(serviceProvider),
                    isImport
                    );
            });
        }
    }
}
