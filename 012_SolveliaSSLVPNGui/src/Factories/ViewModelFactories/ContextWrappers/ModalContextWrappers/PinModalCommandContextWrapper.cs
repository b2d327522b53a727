/*
 * Holds the close, create and submit command-creation values for the PIN modal.
 */
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Pages.Pin;

namespace Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers
{
    internal class PinModalCommandContextWrapper
    {
        public PinModalCommandContextWrapper(CreateCommand createCloseCommand, CreateCommand<PinModalControlVm> createCreateCommand,
            CreateCommand<PinModalControlVm> createSubmitCommand)
        {
            CloseCommand = createCloseCommand;
            CreateCommand = createCreateCommand;
            SubmitCommand = createSubmitCommand;
        }

        public CreateCommand CloseCommand;

        /// <summary>
        /// Inside this class, the simple name CreateCommand refers to this field in expression
        /// contexts. In type contexts it still refers to the CreateCommand type, which is why
        /// CloseCommand above compiles.
        /// </summary>
        public CreateCommand<PinModalControlVm> CreateCommand;

        public CreateCommand<PinModalControlVm> SubmitCommand;
    }
}
