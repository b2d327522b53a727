/*
 * Holds the five command-creation values for the tray icon context menu.
 */
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages.TrayIcon;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.TrayIconContextWrappers
{
    internal class TrayIconCommandContextWrapper
    {
        public TrayIconCommandContextWrapper(CreateCommand<CustomTrayIconContextMenuVm> showCommand, CreateCommand<CustomTrayIconContextMenuVm> hideCommand,
            CreateCommand<CustomTrayIconContextMenuVm, ConnectionObject> connectCommand, CreateCommand<CustomTrayIconContextMenuVm, ConnectionObject> disconnectCommand,
            CreateCommand<CustomTrayIconContextMenuVm> closeCommand)
        {
            ShowCommand = showCommand;
            HideCommand = hideCommand;
            ConnectCommand = connectCommand;
            DisconnectCommand = disconnectCommand;
            CloseCommand = closeCommand;
        }

        public CreateCommand<CustomTrayIconContextMenuVm> ShowCommand;

        public CreateCommand<CustomTrayIconContextMenuVm> HideCommand;

        /// <summary>
        /// Connect and disconnect take ConnectionObject as a second type argument, so they act on a
        /// specific connection. Show, hide and close take only the menu view model.
        /// </summary>
        public CreateCommand<CustomTrayIconContextMenuVm, ConnectionObject> ConnectCommand;

        public CreateCommand<CustomTrayIconContextMenuVm, ConnectionObject> DisconnectCommand;

        public CreateCommand<CustomTrayIconContextMenuVm> CloseCommand;
    }
}
