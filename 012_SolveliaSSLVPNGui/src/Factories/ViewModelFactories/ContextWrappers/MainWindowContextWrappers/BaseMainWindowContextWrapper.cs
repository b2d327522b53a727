/*
 * Groups the main window's logger, handler, store, state, navigation and navigation-factory
 * wrappers into one object, so a consumer takes a single constructor argument instead of six. The
 * constructor only copies each argument into its matching property, without checks, so a null
 * argument stays null until a consumer dereferences it.
 */
using Solvelia.SSLVPN.Logging.Loggers;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainWindowContextWrappers
{
    public class BaseMainWindowContextWrapper
    {
        public BaseMainWindowContextWrapper(IClientLogger clientLogger, BaseMainWindowHandlerContextWrapper baseMainWindowHandlerContextWrapper,
            MainWindowStoreContextWrapper mainWIndowStoreContextWrapper, MainWindowStateContextWrapper mainWindowStateContextWrapper,
            MainWindowNavigationContextWrapper mainWindowNavigationContextWrapper, MainWindowCreateNavigationContextWrapper mainWindowCreateNavigationContextWrapper)
        {
            ClientLogger = clientLogger;
            BaseMainWindowHandlerContextWrapper = baseMainWindowHandlerContextWrapper;
            MainWindowStoreContextWrapper = mainWIndowStoreContextWrapper;
            MainWindowStateContextWrapper = mainWindowStateContextWrapper;
            MainWindowNavigationContextWrapper = mainWindowNavigationContextWrapper;
            MainWindowCreateNavigationContextWrapper = mainWindowCreateNavigationContextWrapper;
        }

        /// <summary>
        /// Every property here has a public setter, so any holder can replace a dependency after
        /// construction, and code that already read the old reference keeps using it.
        /// </summary>
        public IClientLogger ClientLogger { get; set; }

        public BaseMainWindowHandlerContextWrapper BaseMainWindowHandlerContextWrapper { get; set; }

        public MainWindowStoreContextWrapper MainWindowStoreContextWrapper { get; set; }

        public MainWindowStateContextWrapper MainWindowStateContextWrapper { get; set; }

        public MainWindowNavigationContextWrapper MainWindowNavigationContextWrapper { get; set; }

        public MainWindowCreateNavigationContextWrapper MainWindowCreateNavigationContextWrapper { get; set; }
    }
}
