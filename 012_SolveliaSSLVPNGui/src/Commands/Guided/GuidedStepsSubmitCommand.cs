using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Generators;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.GuidedCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Utilities;
using System.Security;
using System.Text;

namespace Solvelia.SSLVPN.Gui.Commands.Guided;

/// <summary>
/// Ends the guided wizard: reads the chosen certificate and key files of an SSL VPN connection,
/// builds the connection, adds it and resets the wizard's inputs. The guided page reports the
/// added connection.
/// </summary>
internal class GuidedStepsSubmitCommand<TViewModel> : BaseCommandAsync where TViewModel : VmBase
{
    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly IImportData _importData;
    private readonly GuidedStepsControlState _guidedStepsControlState;
    private readonly TViewModel _viewModel;

    public GuidedStepsSubmitCommand(GuidedCommandConnecionContextWrapper guidedCommandConnecionContextWrapper,
                                    IImportData importData,
                                    GuidedStepsControlState guidedStepsControlState,
                                    TViewModel viewModel,
                                    Action<Exception> exception)
        : base(exception)
    {
        _connectionStore = guidedCommandConnecionContextWrapper.ConnectionStore;
        _connectionHandler = guidedCommandConnecionContextWrapper.ConnectionHandler;
        _importData = importData;
        _guidedStepsControlState = guidedStepsControlState;
        _viewModel = viewModel;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        var connectionCreationObject = _guidedStepsControlState.ConnectionCreationObject;

        if (connectionCreationObject.ImportType == ImportTypeEnum.Ovpn)
        {
            ReadSslVpnKeyFiles();
        }
        // With "autogenerate keys" the WireGuard key step needs no private key, so an empty one
        // is generated here.
        else if (connectionCreationObject.PrivateKey.Length == 0)
        {
            connectionCreationObject.PrivateKey = GenerateWireGuardPrivateKey();
        }

        var connection = connectionCreationObject.ToConnection();

        await _connectionHandler.AddConnectionAsync(connection);
        await _connectionStore.AddConnectionAsync(connection);

        _guidedStepsControlState.DisposeConnectionCreationObject();
    }

    /// <summary>
    /// A new X25519 private key, Base64 as WireGuard keys are written.
    /// </summary>
    private static SecureString GenerateWireGuardPrivateKey()
    {
        byte[]? privateKey = null;
        byte[]? publicKey = null;
        X25519KeyGenerator.GenerateKeyPair(ref privateKey, ref publicKey);
        byte[]? privateKeyBase64Bytes = Encoding.UTF8.GetBytes(Convert.ToBase64String(privateKey!));
        DataWiper.ClearNullableByteArray(ref privateKey);
        return SecureStringConverter.BytesToSecureString(ref privateKeyBase64Bytes);
    }

    /// <summary>
    /// A file that was not chosen leaves its key empty; the static key goes to the slot of the
    /// chosen kind.
    /// </summary>
    private void ReadSslVpnKeyFiles()
    {
        var connectionCreationObject = _guidedStepsControlState.ConnectionCreationObject;

        if (!string.IsNullOrEmpty(connectionCreationObject.CaFile))
        {
            connectionCreationObject.RootCa = _importData.GetCertificateRootCA(connectionCreationObject.CaFile);
        }

        if (!string.IsNullOrEmpty(connectionCreationObject.PrivateKeyFile))
        {
            connectionCreationObject.PrivateKey = _importData.GetCertificatePrivateKey(connectionCreationObject.PrivateKeyFile);
        }

        if (!string.IsNullOrEmpty(connectionCreationObject.PublicKeyFile))
        {
            connectionCreationObject.PublicKey = _importData.GetCertificatePublicKey(connectionCreationObject.PublicKeyFile);
        }

        if (string.IsNullOrEmpty(connectionCreationObject.TlsFile))
        {
            return;
        }

        switch (connectionCreationObject.StaticKeyTypeEnum)
        {
            case StaticKeyTypeEnum.TlsCrypt:
                connectionCreationObject.TlsCryptKey = _importData.GetTlsKey(connectionCreationObject.TlsFile);
                break;
            case StaticKeyTypeEnum.TlsAuth:
                connectionCreationObject.TlsAuthKey = _importData.GetTlsKey(connectionCreationObject.TlsFile);
                break;
        }
    }
}
