/*
 * Bundles the four command-creation values for the modal that edits excluded IP entries.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers
{
    internal class ExcludeIPsModalCommandContextWrapper
    {
        /// <summary>
        /// Parameters and fields follow the same order, so each argument lands in the field listed
        /// in the same position below.
        /// </summary>
        public ExcludeIPsModalCommandContextWrapper(CreateCommand createCloseCommand, CreateCommand<ExcludeIPsModalControlVm> createAddToCollectionCommand,
            CreateCommand<ExcludeIPsModalControlVm> createApplyCommand, CreateCommand<ExcludeIPsModalControlVm, string> createRemoveFromCollectionCommand)
        {
            CloseCommand = createCloseCommand;
            AddToCollectionCommand = createAddToCollectionCommand;
            ApplyCommand = createApplyCommand;
            RemoveFromCollectionCommand = createRemoveFromCollectionCommand;
        }

        public CreateCommand CloseCommand;

        public CreateCommand<ExcludeIPsModalControlVm> AddToCollectionCommand;

        public CreateCommand<ExcludeIPsModalControlVm> ApplyCommand;

        /// <summary>
        /// Unlike the two other generic entries, this one also takes a string type argument
        /// alongside the modal's view model.
        /// </summary>
        public CreateCommand<ExcludeIPsModalControlVm, string> RemoveFromCollectionCommand;
    }
}
