using System;
using Microsoft.Extensions.DependencyInjection;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.ImportCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.ImportContextWrappers;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapperFactories;

/// <summary>
/// Factory class responsible for creating instances of context wrappers related to the command factories for importing operations.
/// </summary>
internal static class ImportCommandContextWrapperFactory
{
	/// <summary>
	/// Creates an instance of <see cref="ImportCommandConnectionContextWrapper"/> to wrap connection-related context for the import operations.
	/// </summary>
	/// <param name="serviceProvider">The service provider instance.</param>
	/// <returns>An instance of <see cref="ImportCommandConnectionContextWrapper"/>.</returns>
	public static ImportCommandConnectionContextWrapper CreateImportCommandConnectionContextWrapper(
		IServiceProvider serviceProvider)
	{
		// This resolves the same connection store and handler pair as the home page, portable and
		// tray icon factories. A missing registration throws InvalidOperationException when the
		// wrapper is created.
		return new ImportCommandConnectionContextWrapper(
			serviceProvider.GetRequiredService<IConnectionStore>(),
			serviceProvider.GetRequiredService<IConnectionHandler>());
	}

	/// <summary>
	/// Creates an instance of <see cref="ImportCommandNavigationContextWrapper"/> to wrap navigation context for importing operations.
	/// </summary>
	/// <param name="serviceProvider">The service provider instance.</param>
	/// <returns>An instance of <see cref="ImportCommandNavigationContextWrapper"/>.</returns>
	public static ImportCommandNavigationContextWrapper CreateImportCommandNavigationContextWrapper(
		IServiceProvider serviceProvider)
	{
		// The success and error multi-import navigators are created up front, so both exist
		// whatever the import result turns out to be.
		return new ImportCommandNavigationContextWrapper(
			NavigatorFactory.CreateOpenMultiImportSuccessModalNavigator(serviceProvider),
			NavigatorFactory.CreateOpenMultiImportErrorModalNavigator(serviceProvider));
	}
}
