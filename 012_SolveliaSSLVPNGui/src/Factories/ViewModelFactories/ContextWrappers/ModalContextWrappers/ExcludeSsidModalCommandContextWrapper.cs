/*
 * Bundles the four command-creation values for the modal that edits excluded SSID entries.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers
{
    internal class ExcludeSsidModalCommandContextWrapper
    {
        /// <summary>
        /// This mirrors ExcludeIPsModalCommandContextWrapper with the SSID view model in place of
        /// the IP one. Changes to one shape usually need the same change in the other.
        /// </summary>
        public ExcludeSsidModalCommandContextWrapper(CreateCommand createCloseCommand, CreateCommand<ExcludeSSIDModalControlVm> createAddToCollectionCommand,
            CreateCommand<ExcludeSSIDModalControlVm> createApplyCommand, CreateCommand<ExcludeSSIDModalControlVm, string> createRemoveFromCollectionCommand)
        {
            CloseCommand = createCloseCommand;
            AddToCollectionCommand = createAddToCollectionCommand;
            ApplyCommand = createApplyCommand;
            RemoveFromCollectionCommand = createRemoveFromCollectionCommand;
        }

        public CreateCommand CloseCommand;

        public CreateCommand<ExcludeSSIDModalControlVm> AddToCollectionCommand;

        public CreateCommand<ExcludeSSIDModalControlVm> ApplyCommand;

        /// <summary>
        /// This is the only entry with a second type argument, string, next to the view model.
        /// </summary>
        public CreateCommand<ExcludeSSIDModalControlVm, string> RemoveFromCollectionCommand;
    }
}
