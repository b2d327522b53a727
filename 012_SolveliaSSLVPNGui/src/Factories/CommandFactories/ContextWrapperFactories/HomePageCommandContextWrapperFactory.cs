using Microsoft.Extensions.DependencyInjection;
using System;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommanContextWrappers;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.HomePageCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapperFactories
{
	/// <summary>
	/// Factory class responsible for creating instances of context wrappers related to the command factories for the home page.
	/// </summary>
	public static class HomePageCommandContextWrapperFactory
	{
		/// <summary>
		/// Creates an instance of <see cref="HomePageCommandConnetionContextWrapper"/> to wrap connection-related context for the home page.
		/// </summary>
		/// <param name="serviceProvider">The service provider instance.</param>
		/// <returns>An instance of <see cref="HomePageCommandConnetionContextWrapper"/>.</returns>
		public static HomePageCommandConnetionContextWrapper CreateHomePageConnetionContextWrapper(
			IServiceProvider serviceProvider)
		{
			// GetRequiredService throws InvalidOperationException when a type is not registered,
			// so a missing connection store or handler registration fails here rather than later
			// inside a command. Each call builds a new wrapper; whether the services inside are
			// shared depends on their registered lifetimes.
			return new HomePageCommandConnetionContextWrapper(
				serviceProvider.GetRequiredService<IConnectionStore>(),
				serviceProvider.GetRequiredService<IConnectionHandler>());
		}

		/// <summary>
		/// Creates an instance of <see cref="HomePageCommandConnectNavigationContextWrapper"/> to wrap navigation context for connecting on the home page.
		/// </summary>
		/// <param name="serviceProvider">The service provider instance.</param>
		/// <returns>An instance of <see cref="HomePageCommandConnectNavigationContextWrapper"/>.</returns>
		public static HomePageCommandConnectNavigationContextWrapper CreateHomePageCommandNavigationContextWrapper(
			IServiceProvider serviceProvider)
		{
			// Two PIN navigators are built from the same factory method and differ only in
			// PinCreationTypes, Submit versus Create. Their order here must match the constructor
			// parameters, since both share one type and swapping them would compile without error.
			return new HomePageCommandConnectNavigationContextWrapper(
				NavigatorFactory.CreateMinToMaxSizeNavigator<HomePageVm>(serviceProvider),
				NavigatorFactory.CreateCredentialsDialogModalNavigator(serviceProvider),
				NavigatorFactory.CreatePinModalControlNavigator(serviceProvider, PinCreationTypes.Submit),
				NavigatorFactory.CreatePinModalControlNavigator(serviceProvider, PinCreationTypes.Create),
				NavigatorFactory.CreateUndefinedCredentialsModalNavigator(serviceProvider));
		}

		/// <summary>
		/// Creates an instance of <see cref="HomePageCommandExcludeNavigationContextWrapper"/> to wrap navigation context for excluding on the home page.
		/// </summary>
		/// <param name="serviceProvider">The service provider instance.</param>
		/// <param name="vmBase">The base view model instance.</param>
		/// <returns>An instance of <see cref="HomePageCommandExcludeNavigationContextWrapper"/>.</returns>
		public static HomePageCommandExcludeNavigationContextWrapper
			CreateHomePageCommandExcludeNavigationContextWrapper(
				IServiceProvider serviceProvider,
				VmBase vmBase)
		{
			// The location warning navigator is the only one here that receives vmBase, so the
			// caller's view model must be passed in. The main layout navigator is typed to
			// HomePageVm regardless of which view model calls this.
			return new HomePageCommandExcludeNavigationContextWrapper(
				NavigatorFactory.CreateMainLayoutNavigator<HomePageVm>(serviceProvider),
				NavigatorFactory.CreateExcludeSSIDModalNavigator(serviceProvider),
				NavigatorFactory.CreateLocationWarningModalNavigator(serviceProvider, vmBase));
		}

		/// <summary>
		/// Creates an instance of <see cref="HomePageCommandContexMenuContextWrapper"/> to wrap connection-related context for the context menu on the home page.
		/// </summary>
		/// <param name="connectionObject">The connection object.</param>
		/// <param name="vmBase">The base view model instance.</param>
		/// <returns>An instance of <see cref="HomePageCommandContexMenuContextWrapper"/>.</returns>
		public static HomePageCommandContexMenuContextWrapper CreateHomePageCommandContexMenuContextWrapper(
			ConnectionObject connectionObject,
			VmBase vmBase)
			=> new(connectionObject, vmBase);

		/// <summary>
		/// Creates an instance of <see cref="HomePageCommandUndefinedCredentialsContextWrapper"/> to wrap undefined credentials-related context for the home page.
		/// </summary>
		/// <param name="serviceProvider">The service provider instance.</param>
		/// <param name="undefinedCredentialsModalVm">The undefined credentials modal view model instance.</param>
		/// <param name="exception">The exception action.</param>
		/// <param name="isCancel">Flag indicating if it's a cancel operation.</param>
		/// <returns>An instance of <see cref="HomePageCommandUndefinedCredentialsContextWrapper"/>.</returns>
		internal static HomePageCommandUndefinedCredentialsContextWrapper CreateHomePageCommandUndefinedCredentialsContextWrapper(
			IServiceProvider serviceProvider,
			UndefinedCredentialsModalVm undefinedCredentialsModalVm,
			Action<Exception> exception,
			bool isCancel)
		{
			// The constructor takes isCancel before the exception callback, which is the reverse
			// of this method's parameter order. The error modal navigator is tied to HomePageVm
			// and HomePageState, and the state is resolved from the container rather than passed
			// in.
			return new HomePageCommandUndefinedCredentialsContextWrapper(
				serviceProvider.GetRequiredService<HomePageState>(),
				undefinedCredentialsModalVm,
				NavigatorFactory.CreateOpenErrorModalNavigator<HomePageVm, HomePageState>(serviceProvider),
				isCancel,
				exception);
		}

		/// <summary>
		/// Creates an instance of <see cref="HomePageCommandExcludeIPsNavigationContextWrapper"/> to wrap navigation context for excluding IP addresses on the home page.
		/// </summary>
		/// <param name="serviceProvider">The service provider instance.</param>
		/// <param name="vmBase">The base view model instance.</param>
		/// <returns>An instance of <see cref="HomePageCommandExcludeIPsNavigationContextWrapper"/>.</returns>
		public static HomePageCommandExcludeIPsNavigationContextWrapper CreateHomePageCommandExcludeIPsNavigationContextWrapper(
			IServiceProvider serviceProvider,
			VmBase vmBase)
		{
			// Unlike the exclude navigation wrapper, this one accepts vmBase but never passes it
			// on, because only the main layout and exclude IPs navigators are built.
			return new HomePageCommandExcludeIPsNavigationContextWrapper(
				NavigatorFactory.CreateMainLayoutNavigator<HomePageVm>(serviceProvider),
				NavigatorFactory.CreateExcludeIPsModalNavigator(serviceProvider));
		}
	}
}
