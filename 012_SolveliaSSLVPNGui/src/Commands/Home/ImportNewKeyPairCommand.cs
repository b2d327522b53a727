/*
 * Copies key values entered in the key-pair import control onto the control's connection, then
 * saves it through the handler and then the store. Each value is applied only when it is
 * non-empty, so blank inputs keep what the connection already holds. String inputs are converted
 * to secure strings first.
 */
using System.Diagnostics.CodeAnalysis;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Pages.Editor;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

internal class ImportNewKeyPairCommand : BaseCommandAsync
{
    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly ImportNewKeyPairControlVm _importNewKeyPairControlVm;

    private Connection Connection => _importNewKeyPairControlVm.Connection;

    public ImportNewKeyPairCommand(
                IConnectionStore connectionStore,
                IConnectionHandler connectionHandler,
                ImportNewKeyPairControlVm importNewKeyPairControlVm,
                Action<Exception> executingException)
        : base(executingException)
    {
        _connectionStore = connectionStore;
        _connectionHandler = connectionHandler;
        _importNewKeyPairControlVm = importNewKeyPairControlVm;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        // The private key is checked by its length and then copied, so the connection gets its own
        // instance rather than the control's object.
        if (_importNewKeyPairControlVm.PrivateKey.Length > 0)
        {
            Connection.PrivateKey = _importNewKeyPairControlVm.PrivateKey.Copy();
        }

        if (!string.IsNullOrEmpty(_importNewKeyPairControlVm.PublicKey))
        {
            Connection.PublicKey = SecureStringConverter.ConvertToSecureString(_importNewKeyPairControlVm.PublicKey);
        }

        if (!string.IsNullOrEmpty(_importNewKeyPairControlVm.PresharedKey))
        {
            Connection.RootCa = SecureStringConverter.ConvertToSecureString(_importNewKeyPairControlVm.PresharedKey);
        }

        // The handler runs first and the store second, so a failure in the handler call leaves the
        // store untouched.
        await _connectionHandler.UpdateConnectionAsync(Connection);
        await _connectionStore.UpdateConnectionAsync(Connection);
    }
}
