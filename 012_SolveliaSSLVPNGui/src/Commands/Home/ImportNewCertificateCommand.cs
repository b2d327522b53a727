/*
 * Loads certificate material from file paths chosen in the import control onto that control's
 * connection, then saves the result. Each of the three paths is optional: an empty or null path
 * leaves the matching field (root CA, private key or public key) unchanged. The connection is
 * updated through the handler first and then in the store.
 */
using System.Diagnostics.CodeAnalysis;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Gui.Pages.Editor;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

internal class ImportNewCertificateCommand : BaseCommandAsync
{
    private readonly IConnectionStore _connectionStore;
    private readonly IImportData _importData;

    private readonly IConnectionHandler _connectionHandler;
    private readonly ImportNewCertificatesControlVm _importNewCertificatesControlVm;

    public ImportNewCertificateCommand(
                IConnectionStore connectionStore,
                IImportData importData,
                IConnectionHandler connectionHandler,
                ImportNewCertificatesControlVm importNewCertificatesControlVm,
                Action<Exception> executingException)
        : base(executingException)
    {
        _connectionStore = connectionStore;
        _importData = importData;

        _connectionHandler = connectionHandler;
        _importNewCertificatesControlVm = importNewCertificatesControlVm;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        // With all three paths empty, no field changes, but both updates below still run.
        if (!string.IsNullOrEmpty(_importNewCertificatesControlVm.CaFile))
        {
            _importNewCertificatesControlVm.Connection.RootCa = _importData.GetCertificateRootCA(_importNewCertificatesControlVm.CaFile);
        }

        if (!string.IsNullOrEmpty(_importNewCertificatesControlVm.PrivateKeyFile))
        {
            _importNewCertificatesControlVm.Connection.PrivateKey = _importData.GetCertificatePrivateKey(_importNewCertificatesControlVm.PrivateKeyFile);
        }

        if (!string.IsNullOrEmpty(_importNewCertificatesControlVm.PublicKeyFile))
        {
            _importNewCertificatesControlVm.Connection.PublicKey = _importData.GetCertificatePublicKey(_importNewCertificatesControlVm.PublicKeyFile);
        }

        // If the handler update throws, the store update is skipped, while the connection object
        // already carries the imported values.
        await _connectionHandler.UpdateConnectionAsync(_importNewCertificatesControlVm.Connection);
        await _connectionStore.UpdateConnectionAsync(_importNewCertificatesControlVm.Connection);
    }
}
