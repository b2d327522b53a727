using Microsoft.Extensions.DependencyInjection;

using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainWindowContextWrappers;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Pages.Home;
using Solvelia.SSLVPN.Gui.Pages.Migration;
using Solvelia.SSLVPN.Gui.Stores;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Logging.Loggers;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrapperFactories;

/// <summary>
/// Factory class for creating context wrappers for the main window.
/// </summary>
static class MainWindowContextWrapperFactory
{
    /// <summary>
    /// Creates a new instance of the <see cref="MainWindowNavigationContextWrapper"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider used to resolve dependencies.</param>
    /// <returns>A new instance of the <see cref="MainWindowNavigationContextWrapper"/> class.</returns>
    public static MainWindowNavigationContextWrapper CreateMainWindowNavigationContextWrapper(IServiceProvider serviceProvider)
    {
        // The two pin navigators differ only in the PinCreationTypes value, Submit first and
        // Create second, and the wrapper relies on that position. The home view model appears for
        // the collapsed, main layout and min-to-max navigators. The timed modals are typed to
        // NavigatorState, while the error modal uses the home page state.
        return new MainWindowNavigationContextWrapper(
            NavigatorFactory.CreateCollapsedLayoudNavigator<HomePageVm>(serviceProvider),
            NavigatorFactory.CreateMainLayoutNavigator<HomePageVm>(serviceProvider),
            NavigatorFactory.CreateMigrationLayoutNavigator<MigrationPageVm>(serviceProvider),
            NavigatorFactory.CreateTimedErrorModalNavigator<NavigatorState>(serviceProvider),
            NavigatorFactory.CreateOpenBlockshutdownModalNavigator(serviceProvider),
            NavigatorFactory.CreateTimedInformationModalNavigator<NavigatorState>(serviceProvider),
            NavigatorFactory.CreateMinToMaxSizeNavigator<HomePageVm>(serviceProvider),
            NavigatorFactory.CreateOpenErrorModalNavigator<HomePageVm, HomePageState>(serviceProvider),
            NavigatorFactory.CreateResetLoginDataNavigatorFactory<HomePageState>(serviceProvider),
            NavigatorFactory.CreatePinModalControlNavigator(serviceProvider, PinCreationTypes.Submit),
            NavigatorFactory.CreatePinModalControlNavigator(serviceProvider, PinCreationTypes.Create),
            NavigatorFactory.CreateUndefinedCredentialsModalNavigator(serviceProvider)

        );
    }

    /// <summary>
    /// Creates a new instance of the <see cref="MainWindowStateContextWrapper"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider used to resolve dependencies.</param>
    /// <returns>A new instance of the <see cref="MainWindowStateContextWrapper"/> class.</returns>
    public static MainWindowStateContextWrapper CreateMainWindowStateContextWrapper(IServiceProvider serviceProvider)
    {
        // Both states are resolved from the container; their sharing with other screens depends on
        // registered lifetimes.
        return new MainWindowStateContextWrapper(
            serviceProvider.GetRequiredService<NavigatorState>(),
            serviceProvider.GetRequiredService<HomePageState>()
        );
    }

    /// <summary>
    /// Creates a new instance of the <see cref="MainWindowCreateNavigationContextWrapper"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider used to resolve dependencies.</param>
    /// <returns>A new instance of the <see cref="MainWindowCreateNavigationContextWrapper"/> class.</returns>
    public static MainWindowCreateNavigationContextWrapper CreateMainWindowCreateNavigationContextWrapper(IServiceProvider serviceProvider)
    {
        // The reset-login-data navigator is also built inside the navigation wrapper above, so
        // each main window gets two separate instances of it.
        return new MainWindowCreateNavigationContextWrapper(
            ModalVmFactory.CreateOTPModalControlVmFactory(serviceProvider),
            NavigatorFactory.CreateResetLoginDataNavigatorFactory<HomePageState>(serviceProvider)
        );
    }

    /// <summary>
    /// Creates the context wrapper for the main window store.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>The created context wrapper.</returns>
    public static MainWindowStoreContextWrapper CreateMainWindowStoreContextWrapper(IServiceProvider serviceProvider)
    {
        // Resolves the same pair as the home page store wrapper, but as a separate wrapper type.
        return new MainWindowStoreContextWrapper(
            serviceProvider.GetRequiredService<IConnectionStore>(),
            serviceProvider.GetRequiredService<ApplicationStore>()
        );
    }

    /// <summary>
    /// Creates the context wrapper for the base main window handler.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <returns>The created context wrapper.</returns>
    public static BaseMainWindowHandlerContextWrapper CreateBaseMainWindowHandlerContextWrapper(IServiceProvider serviceProvider)
    {
        // Throws if either handler is unregistered.
        return new BaseMainWindowHandlerContextWrapper(
            serviceProvider.GetRequiredService<IConnectionHandler>(),
            serviceProvider.GetRequiredService<IAppSettingsHandler>()
        );
    }

    /// <summary>
    /// Creates a new instance of the <see cref="BaseMainWindowContextWrapper"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider used to resolve dependencies.</param>
    /// <returns>A new instance of the <see cref="BaseMainWindowContextWrapper"/> class.</returns>
    public static BaseMainWindowContextWrapper CreateBaseMainWindowContextWrapper(IServiceProvider serviceProvider)
    {
        // Composes all main window groups through the methods above, so one call builds every
        // navigator and command they create. Sub-wrapper order must match the constructor.
        return new BaseMainWindowContextWrapper(
            serviceProvider.GetRequiredService<IClientLogger>(),
            CreateBaseMainWindowHandlerContextWrapper(serviceProvider),
            CreateMainWindowStoreContextWrapper(serviceProvider),
            CreateMainWindowStateContextWrapper(serviceProvider),
            CreateMainWindowNavigationContextWrapper(serviceProvider),
            CreateMainWindowCreateNavigationContextWrapper(serviceProvider)
        );
    }
}
