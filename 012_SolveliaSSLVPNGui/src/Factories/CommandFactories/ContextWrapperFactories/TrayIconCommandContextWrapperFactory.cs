using Microsoft.Extensions.DependencyInjection;
using System;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.TrayIconCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapperFactories;

/// <summary>
/// Factory class responsible for creating instances of context wrappers related to tray icon commands.
/// </summary>
internal static class TrayIconCommandContextWrapperFactory
{
	/// <summary>
	/// Creates an instance of <see cref="TrayIconCommandNavigationContextWrapper"/> to wrap navigation context for tray icon commands.
	/// </summary>
	/// <param name="serviceProvider">The service provider instance.</param>
	/// <returns>An instance of <see cref="TrayIconCommandNavigationContextWrapper"/>.</returns>
	public static TrayIconCommandNavigationContextWrapper CreateTrayIconCommandNavigationContextWrapper(
		IServiceProvider serviceProvider)
	{
		// The constructor order differs from the home page connect wrapper: the Submit PIN
		// navigator comes before the credentials dialog navigator. Two arguments share the PIN
		// navigator type, so a reordering would not be caught at compile time.
		return new TrayIconCommandNavigationContextWrapper(
			NavigatorFactory.CreateMinToMaxSizeNavigator<HomePageVm>(serviceProvider),
			NavigatorFactory.CreatePinModalControlNavigator(serviceProvider, PinCreationTypes.Submit),
			NavigatorFactory.CreateCredentialsDialogModalNavigator(serviceProvider),
			NavigatorFactory.CreatePinModalControlNavigator(serviceProvider, PinCreationTypes.Create),
			NavigatorFactory.CreateUndefinedCredentialsModalNavigator(serviceProvider));
	}

	/// <summary>
	/// Creates an instance of <see cref="TrayIconCommandConnectionContextWrapper"/> to wrap connection-related context for tray icon commands.
	/// </summary>
	/// <param name="serviceProvider">The service provider instance.</param>
	/// <returns>An instance of <see cref="TrayIconCommandConnectionContextWrapper"/>.</returns>
	public static TrayIconCommandConnectionContextWrapper CreateTrayIconCommandConnectionContextWrapper(
		IServiceProvider serviceProvider)
	{
		// This builds the same store and handler pair as the other connection wrappers, and throws
		// if either service is not registered.
		return new TrayIconCommandConnectionContextWrapper(
			serviceProvider.GetRequiredService<IConnectionStore>(),
			serviceProvider.GetRequiredService<IConnectionHandler>());
	}
}
