using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Commands.Pin;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Pages.Pin;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;
using System;
using System.Security;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Command to export a <see cref="Connection"/> with a <see cref="Core.Pin.ConnectionPin"/>.
/// </summary>
internal class ContextExportWithPinCommand : BasePinCommand
{
    private readonly IConnectionHandler _connectionHandler;
    private readonly HomePageState _homePageState;
    private readonly PinModalControlVm _pinModalControlVm;

    /// <summary>
    /// Command to export a <see cref="Connection"/> with a <see cref="Core.Pin.ConnectionPin"/>.
    /// </summary>
    /// <param name="connectionHandler">A connection handler to operate on.</param>
    /// <param name="homePageState">The state of the home page to trigger modal close.</param>
    /// <param name="pinModalControlVm">The pin modal view model to pass the pins.</param>
    /// <param name="executingException">The exception that occured.</param>
    public ContextExportWithPinCommand(IConnectionHandler connectionHandler, HomePageState homePageState, PinModalControlVm pinModalControlVm, Action<Exception> executingException)
        : base(executingException)
    {
        _connectionHandler = connectionHandler;
        _homePageState = homePageState;
        _pinModalControlVm = pinModalControlVm;
    }

    /// <summary>
    /// The connection to export.
    /// </summary>
    private Connection? Connection => _pinModalControlVm.Connection;

    /// <summary>
    /// Compares two pins to validate user input for a security sensitive operation.<br/>
    /// Creates a new <see cref="SecureString"/> from the 2nd pin input fileds by enumerating each field and appending it value to a new
    /// <see cref="SecureString"/>. Compares both pins by comparing their bytes represenation.
    /// </summary>
    /// <exception cref="OperationException">Thrown, when pins don't match.</exception>
    private void ComparePins()
    {
        // The entered digits are copied one by one into a new SecureString, so the PIN never
        // exists as one plain string here.
        var inputPinSecure = new SecureString();
        foreach (var value in _pinModalControlVm.PinInput)
        {
            AppendToNewSecureString(ref inputPinSecure, value);
        }

        // check matching pins.
        if (!CompareBytes(inputPinSecure, Connection?.Pin))
        {
            throw new OperationException(ErrorCode.PIN_NOT_EAQUAL);
        }
    }

    /// <inheritdoc/>
    protected override async Task ExecuteAsync(object? parameter)
    {
        if (_pinModalControlVm.Connection == null)
        {
            // The message is passed as the parameter name, since this constructor takes only that.
            throw new ArgumentNullException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY.GetErrorString());
        }

        // check matching pins.
        ComparePins();

        await _connectionHandler.ExportConnectionAsync(_pinModalControlVm.Connection);
        // The modal closes only after the export has finished without throwing.
        _homePageState.CloseModal();
    }
}
