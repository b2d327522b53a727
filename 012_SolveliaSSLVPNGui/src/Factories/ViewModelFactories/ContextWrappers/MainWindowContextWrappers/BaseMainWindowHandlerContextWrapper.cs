/*
 * Pairs the connection handler with the app settings handler so both can be passed to the main
 * window as one argument.
 */
using Solvelia.SSLVPN.Core;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.MainWindowContextWrappers
{
    public class BaseMainWindowHandlerContextWrapper
    {
        public BaseMainWindowHandlerContextWrapper(IConnectionHandler connectionHandler, IAppSettingsHandler appSettingsHandler)
        {
            ConnectionHandler = connectionHandler;
            AppSettingsHandler = appSettingsHandler;
        }

        /// <summary>
        /// The private setter fixes ConnectionHandler at construction, while AppSettingsHandler
        /// below stays publicly replaceable.
        /// </summary>
        public IConnectionHandler ConnectionHandler { get; private set; }

        public IAppSettingsHandler AppSettingsHandler { get; set; }
    }
}
