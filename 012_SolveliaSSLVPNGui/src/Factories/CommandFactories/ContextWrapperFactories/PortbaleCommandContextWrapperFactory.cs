using System;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Portable.Handler;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.PortableCommandContextWrapper;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Logging.Loggers;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapperFactories
{
	/// <summary>
	/// Factory class responsible for creating instances of context wrappers related to portable commands.
	/// </summary>
	internal static class PortbaleCommandContextWrapperFactory
	{
		/// <summary>
		/// Creates an instance of <see cref="PortableCommandConnectionContextWrapper"/> to wrap connection-related context for portable operations.
		/// </summary>
		/// <param name="serviceProvider">The service provider instance.</param>
		/// <returns>An instance of <see cref="PortableCommandConnectionContextWrapper"/>.</returns>
		public static PortableCommandConnectionContextWrapper CreatePortbaleCommandConnectionContextWrapper(
			IServiceProvider serviceProvider)
		{
			return new PortableCommandConnectionContextWrapper(
				serviceProvider.GetRequiredService<IConnectionStore>(),
				serviceProvider.GetRequiredService<IConnectionHandler>());
		}

		/// <summary>
		/// Creates an instance of <see cref="PortableCommandAppContextWrapper"/> to wrap application-related context for portable operations.
		/// </summary>
		/// <param name="serviceProvider">The service provider instance.</param>
		/// <returns>An instance of <see cref="PortableCommandAppContextWrapper"/>.</returns>
		public static PortableCommandAppContextWrapper CreatePortbaleCommandAppContextWrapper(
			IServiceProvider serviceProvider)
		{
			return new PortableCommandAppContextWrapper(
				serviceProvider.GetRequiredService<IAppSettingsHandler>(),
				serviceProvider.GetRequiredService<IPortableAppFunctionsHandler>(),
				serviceProvider.GetRequiredService<ApplicationStore>());
		}

		/// <summary>
		/// Creates an instance of <see cref="PortableCommandPasswordBaseContextWrapper"/> to wrap password-based context for portable operations.
		/// </summary>
		/// <param name="serviceProvider">The service provider instance.</param>
		/// <param name="exception">The exception action.</param>
		/// <returns>An instance of <see cref="PortableCommandPasswordBaseContextWrapper"/>.</returns>
		public static PortableCommandPasswordBaseContextWrapper CreatePortableCommandPasswordBaseContextWrapper(
			IServiceProvider serviceProvider,
			Action<Exception> exception)
		{
			// The connection and app wrappers are rebuilt through the sibling factory methods
			// instead of being passed in, so each call resolves a fresh set of services. The
			// exception callback is stored as given and is not checked for null here.
			return new PortableCommandPasswordBaseContextWrapper(
				CreatePortbaleCommandConnectionContextWrapper(serviceProvider),
				CreatePortbaleCommandAppContextWrapper(serviceProvider),
				serviceProvider.GetRequiredService<IPortableStore>(),
				exception);
		}

		/// <summary>
		/// Creates an instance of <see cref="PortableCommandImportContextWrapper"/> to wrap import-related context for portable operations.
		/// </summary>
		/// <param name="serviceProvider">The service provider instance.</param>
		/// <returns>An instance of <see cref="PortableCommandImportContextWrapper"/>.</returns>
		public static PortableCommandImportContextWrapper CreatePortableCommandImportContextWrapper(
			IServiceProvider serviceProvider)
		{
			// The portable store and app settings handler are resolved separately here, so any
			// sharing with the password wrapper depends on their registered lifetimes.
			return new PortableCommandImportContextWrapper(
				serviceProvider.GetRequiredService<IClientLogger>(),
				serviceProvider.GetRequiredService<IPortableStore>(),
				serviceProvider.GetRequiredService<IAppSettingsHandler>(),
				serviceProvider.GetRequiredService<ApplicationStore>());
		}
	}
}
