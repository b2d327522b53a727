using System.Windows.Input;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Modals;

/// <summary>
/// VM to manage <see cref="ErrorMessageModal" />.
/// </summary>
internal class ErrorMessageModalVm : VmModalBase
{
    #region properties

    /// <summary>
    /// Gets the command.
    /// </summary>
    public ICommand CloseCommand { get; }

    #endregion properties

    #region fields

    private readonly StateBase _stateBase;
    private readonly CreateCommand _closeAndNavigateCommand;
    private readonly CreateCommand _closeCommand;

    #endregion fields

    #region constructor

    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="stateBase">The injected <see cref="StateBase" />.</param>
    /// <param name="closeAndNavigateCommand">The used <see cref="CreateCommand"/>.</param>
    /// <param name="closeCommand">The used <see cref="CreateCommand"/>.</param>
    public ErrorMessageModalVm(StateBase stateBase,
                               CreateCommand closeAndNavigateCommand,
                               CreateCommand closeCommand)
        : base(stateBase)
    {
        _stateBase = stateBase;
        _closeAndNavigateCommand = closeAndNavigateCommand;
        _closeCommand = closeCommand;

        // The close command is chosen once, from the error type at construction. A later change to
        // the state's error type does not switch it.
        CloseCommand = InitializeCommand();
    }

    #endregion constructor

    #region methods

    /// <summary>
    /// Initilaizes the close command.
    /// </summary>
    /// <returns>A <see cref="ICommand"/> instance.</returns>
    private ICommand InitializeCommand()
    {
        // Success and warning close and navigate on. Failure and any other value only close the
        // modal.
        return _stateBase.ErrorType switch
        {
            ErrorTypes.ERROR_SUCCESS => _closeAndNavigateCommand.Invoke(),
            ErrorTypes.ERROR_WARNING => _closeAndNavigateCommand.Invoke(),
            ErrorTypes.ERROR_FAILURE => _closeCommand.Invoke(),
            _ => _closeCommand.Invoke()
        };
    }

    /// <inheritdoc />
    public override void Dispose()
    {
        base.Dispose();
    }

    #endregion methods
}
