using System.Windows.Input;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.States;
using OperationException = Solvelia.SSLVPN.Core.Exceptions.OperationException;

namespace Solvelia.SSLVPN.Gui.Pages.Modals;

/// <summary>
/// VM to manage <see cref="InteraktiveModal" />.
/// </summary>
internal class InteraktiveModalVm : VmModalBase
{
    #region properties

    /// <summary>
    /// Gets the command.
    /// </summary>
    public ICommand SubmitCommand { get; }

    /// <summary>
    /// Gets the command.
    /// </summary>
    public ICommand CancelCommand { get; }

    /// <summary>
    /// Gets the <see cref="ConnectionObject" /> instance.
    /// </summary>
    public ConnectionObject ConnectionObject => _connectionObject!;

    #endregion properties

    #region fields

    private readonly ConnectionObject? _connectionObject;
    private readonly StateBase _state;
    private readonly ErrorTypes? _errorType;
    private readonly string? _connectionName;

    #endregion fields

    #region constructor

    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="stateBase">The injected <see cref="StateBase" />.</param>
    /// <param name="createSubmitCommand">Delegate used to create command.</param>
    /// <param name="createCancelCommand">Delegate used to create command.</param>
    public InteraktiveModalVm(StateBase stateBase,
                              CreateCommand createSubmitCommand,
                              CreateCommand createCancelCommand)
        : base(stateBase)
    {
        // This overload has no connection, no error type and no name. The commands get no
        // exception callback, and OnActivatedAsync sets no error.
        _state = stateBase;

        SubmitCommand = createSubmitCommand();
        CancelCommand = createCancelCommand();
    }

    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="stateBase">Injected <see cref="StateBase" /></param>
    /// <param name="connectionObject">The injected <see cref="ConnectionObject" />.</param>
    /// <param name="createSubmitCommand">Delegate used to create command.</param>
    /// <param name="createCancelCommand">Delegate used to create command.</param>
    /// <param name="errorType">The <see cref="ErrorTypes" />.</param>
    /// <param name="connectionName">Custom connection name.</param>
    public InteraktiveModalVm(StateBase stateBase,
                              ConnectionObject connectionObject,
                              CreateCommand<InteraktiveModalVm> createSubmitCommand,
                              CreateCommand<InteraktiveModalVm> createCancelCommand,
                              ErrorTypes? errorType = null,
                              string? connectionName = null)
        : base(stateBase)
    {
        _state = stateBase;
        _connectionObject = connectionObject;

        // Passes this and the callback into the command factories. Failures are only recorded in
        // the shared state; no modal is navigated to here.
        SubmitCommand = createSubmitCommand(this, ExceptionCallback);
        CancelCommand = createCancelCommand(this, ExceptionCallback);

        _errorType = errorType;
        _connectionName = connectionName;
    }

    #endregion constructor

    #region methods

    private async void ExceptionCallback(Exception ex)
    {
        // Every exception, an OperationException included, is shown as the common failure with its
        // message.
        await _state.SetErrorAsync(errorType: ErrorTypes.ERROR_FAILURE,
                                   message: ApplicationResourceExtension.GetErrorString(code: SSLVPN.Enumerations.ErrorCode.INTERNAL_ERROR,
                                                                                        parameter: ex.Message));
    }

    /// <inheritdoc />
    public override async Task OnActivatedAsync()
    {
        // Both an error type and a non-empty name are needed. Otherwise the state's current error
        // is left unchanged.
        if (_errorType is not null && !string.IsNullOrEmpty(_connectionName))
        {
            // Always uses the already-running text with the connection name, whatever error type
            // was passed.
            await _state.SetErrorAsync(errorType: _errorType.Value,
                                       message: ApplicationResourceExtension.GetErrorString(code: SSLVPN.Enumerations.ErrorCode.CONNECTION_HAS_ACTIVE_STATUS,
                                                                                            parameter: _connectionName));
        }
    }

    /// <inheritdoc />
    public override void Dispose()
    {
        base.Dispose();
    }

    #endregion methods
}
