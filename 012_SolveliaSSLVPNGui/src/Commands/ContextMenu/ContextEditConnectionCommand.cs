using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Core.Validation;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.EditorCommandContextWrappers;
using Solvelia.SSLVPN.Gui.Pages;
using Solvelia.SSLVPN.Gui.Pages.Editor;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Utilities;
using System.IO;
using System.Text.RegularExpressions;

namespace Solvelia.SSLVPN.Gui.Commands.ContextMenu;

/// <summary>
/// Command to update an existing <see cref="Core.OpenVPN.Connection"/>.
/// </summary>
internal class ContextEditConnectionCommand : BaseCommandAsync
{
    private readonly IClientLogger _logProvider;
    private readonly IConnectionStore _connectionStore;
    private readonly IConnectionHandler _connectionHandler;
    private readonly IImportData _importData;
    private readonly VmBase _editorViewModel;

    /// <summary>
    /// Command to update an existing <see cref="Core.OpenVPN.Connection"/>.
    /// </summary>
    /// <param name="logProvider">The log provider.</param>
    /// <param name="editorCommandConnectionContextWrapper">A context wrapper for editor commands.</param>
    /// <param name="importData">The import data provider.</param>
    /// <param name="editorViewModelm">The editor view model, which is used with this command.</param>
    /// <param name="executingException">The exception that occured.</param>
    public ContextEditConnectionCommand(IClientLogger logProvider, EditorCommandConnectionContextWrapper editorCommandConnectionContextWrapper, IImportData importData, VmBase editorViewModelm, Action<Exception> executingException)
        : base(executingException)
    {
        _logProvider = logProvider;
        _connectionStore = editorCommandConnectionContextWrapper.ConnectionStore;
        _connectionHandler = editorCommandConnectionContextWrapper.ConnectionHandler;
        _importData = importData;
        _editorViewModel = editorViewModelm;
    }

    /// <summary>
    /// Checks, if the validated configuration is valid. If not, creates an <see cref="InvalidOperationException"/> exception and throws it.
    /// If the <paramref name="config"/> has a specific exception code, the exception message is retrieved from this specific <see cref="ErrorCode"/>.
    /// </summary>
    /// <param name="config">The configuration that was validated.</param>
    /// <exception cref="InvalidOperationException">Is thrown, if the validated <paramref name="config"/> has a validation error.</exception>
    private static void CheckValidity(ValidatedConfig config)
    {
        // A valid config returns at once; only an invalid one builds a message.
        if (config.Valid)
        {
            return;
        }

        ConfigError? exception = config.Error;
        string exceptionMessage;
        // An inner exception's message is shown only when the error is of the Exception kind;
        // every other error uses the generic validation-failed text.
        if (exception?.Message != null && exception.Message == ConfigErrorMessage.Other)
        {
            // Even in the Exception case, a missing inner exception falls back to the generic
            // text, so the message is never null.
            exceptionMessage = exception?.Exception?.Message ?? ErrorCode.CONNHANDLER_IMPORT_MISSING_OR_FORMAT.GetErrorString();
        }
        else
        {
            exceptionMessage = ErrorCode.CONNHANDLER_IMPORT_MISSING_OR_FORMAT.GetErrorString();
        }

        throw new InvalidOperationException(exceptionMessage);
    }

    /// <summary>
    /// Checks, if the configuration File for the authorization via UserName/UserPassword is valid.
    /// </summary>
    /// <param name="sslVpnConfig">The configuration of the connection.</param>
    /// <exception cref="FileNotFoundException">Throws an <see cref="FileNotFoundException"/>, if the authentication File does not exist.</exception>
    private static void CheckAuthUserPass(OVPNConfig sslVpnConfig)
    {
        // An empty value means no auth file is set, so there is nothing to check.
        if (string.IsNullOrEmpty(sslVpnConfig.AuthUserPass))
        {
            return;
        }

        // The bare directive with no file path asks for the credentials at connect time, so there
        // is no file whose existence must be checked.
        if (string.Equals(sslVpnConfig.AuthUserPass, "auth-user-pass", StringComparison.Ordinal))
        {
            return;
        }

        // Any other value is taken as a file path and has to exist on disk when the edit is saved.
        if (!File.Exists(sslVpnConfig.AuthUserPass))
        {
            throw new FileNotFoundException("Auth user pass file does not exist.", sslVpnConfig.AuthUserPass);
        }
    }

    /// <summary>
    /// Determines whether the TLS Crypt key needs to be imported from a specific file input.
    /// </summary>
    /// <param name="ovpnConfig">The OVPN configuration containing the TLS Crypt setting.</param>
    /// <param name="connection">The current OpenVPN connection.</param>
    /// <returns><c>true</c> if the TLS Crypt key needs to be imported; otherwise, <c>false</c>.</returns>
    private static bool NeedTlsCryptKeyImport(OVPNConfig ovpnConfig, Connection connection)
    {
        // Import only when a non-inline TLS crypt value is set and the connection holds no key yet
        // (null or length 0); an existing key is kept.
        return string.IsNullOrEmpty(ovpnConfig.TlsCrypt) == false &&
                ovpnConfig.TlsCrypt.Equals("[inline]") == false &&
                (connection.TlsCryptKey == null || connection.TlsCryptKey?.Length == 0);
    }

    /// <summary>
    /// Determines whether the TLS Crypt key needs to be converted from a raw string representation.
    /// </summary>
    /// <param name="ovpnConfig">The OVPN configuration containing the TLS Crypt setting.</param>
    /// <returns><c>true</c> if the TLS Crypt key needs to be converted; otherwise, <c>false</c>.</returns>
    private static bool NeedTlsCryptKeyConvert(OVPNConfig ovpnConfig)
    {
        // A value starting with a PEM-style "-----BEGIN" header is the key text itself, not a path
        // to one.
        return string.IsNullOrEmpty(ovpnConfig.TlsCrypt) == false &&
            ovpnConfig.TlsCrypt.StartsWith("-----BEGIN");
    }

    /// <summary>
    /// Checks the TLS Crypt key in the OpenVPN configuration and updates the connection accordingly.
    /// </summary>
    /// <param name="ovpnConfig">The OVPN configuration containing the TLS Crypt setting.</param>
    /// <param name="connection">The current OpenVPN connection.</param>
    /// <returns>The updated <see cref="Connection"/> with the TLS Crypt key.</returns>
    private Connection CheckTlsCrypt(OVPNConfig ovpnConfig, Connection connection)
    {
        // Order matters: key text is checked before the path import, because key text is not
        // "[inline]" and would otherwise be read as a path.
        if (NeedTlsCryptKeyConvert(ovpnConfig))
        {
            connection.TlsCryptKey = SecureStringConverter.ConvertToSecureString(ovpnConfig.TlsCrypt);
        }
        else if (NeedTlsCryptKeyImport(ovpnConfig, connection))
        {
            connection.TlsCryptKey = _importData.GetTlsKey(ovpnConfig.TlsCrypt);
        }
        else if (IsInvalidTlsCryptOption(ovpnConfig, connection))
        {
            // With no TLS crypt value and no stored key, the key is set to null, so an empty key
            // becomes null.
            connection.TlsCryptKey = null;
        }

        return connection;
    }

    /// <summary>
    /// Determines whether the TLS Crypt option in the OpenVPN configuration is invalid.
    /// The TLS Crypt option is considered invalid when the OVPN configuration has a null, or empty value
    /// and the connection's TLS Crypt key is null or empty.
    /// </summary>
    /// <param name="ovpnConfig">The OVPN configuration containing the TLS Crypt setting.</param>
    /// <param name="connection">The current OpenVPN connection.</param>
    /// <returns><c>true</c> if the TLS Crypt option is invalid; otherwise, <c>false</c>.</returns>
    private static bool IsInvalidTlsCryptOption(OVPNConfig ovpnConfig, Connection connection)
    {
        return string.IsNullOrEmpty(ovpnConfig.TlsCrypt) &&
            (connection.TlsCryptKey == null || connection.TlsCryptKey.Length == 0);
    }

    /// <summary>
    /// Retrieves the previous TLS Crypt key from the connection's configuration, when the updated
    /// configuration has a TLS Crypt value and the previous configuration holds one that is not inline.
    /// </summary>
    /// <param name="connectionCopy">The copy of the connection.</param>
    /// <param name="validConfig">The validated configuration containing the TLS Crypt setting.</param>
    /// <returns>The previous TLS Crypt key from the connection's configuration, or null if not found.</returns>
    private static string? GetPreviousTlsKey(Connection connectionCopy, ValidatedConfig validConfig)
    {
        // If the new config has no TLS crypt value, no previous key is carried over, so the user
        // can remove TLS crypt by deleting the line.
        if (validConfig.Config is OVPNConfig newOvpnConfig
            && string.IsNullOrEmpty(newOvpnConfig.TlsCrypt))
        {
            return null;
        }

        if (connectionCopy.Config is not OVPNConfig ovpnConfig)
        {
            return null;
        }

        // An inline or empty previous value names no key file, so nothing is carried over.
        if (string.IsNullOrEmpty(ovpnConfig.TlsCrypt) || ovpnConfig.TlsCrypt == "[inline]")
        {
            return null;
        }

        // The previous path is returned so the new config keeps pointing to it; an in-editor value
        // is replaced by it.
        return ovpnConfig.TlsCrypt;
    }

    /// <summary>
    /// Creates a secure TLS crypt key for the OpenVPN connection based on the provided validated configuration.
    /// </summary>
    /// <param name="validConfig">The validated configuration containing the TLS crypt setting.</param>
    /// <param name="connectionCopy">The copy of the connection.</param>
    /// <returns>The updated connection with the TLS crypt key assigned.</returns>
    /// <exception cref="GuidedStepException">Thrown when the validated configuration is null.</exception>
    private Connection GetCheckedOVPNConnnection(ValidatedConfig validConfig, Connection connectionCopy)
    {
        if (validConfig.Config == null)
        {
            throw new GuidedStepException(ErrorCode.GUIDED_INVALID_SSL_VPN_CONFIG_NULL);
        }

        // The cast is valid only because the caller uses this method only for OVPN imports.
        var ovpnConfig = (OVPNConfig)validConfig.Config;

        var previousTlsKey = GetPreviousTlsKey(connectionCopy, validConfig);
        if (previousTlsKey != null)
        {
            // The new config's TLS crypt value is overwritten with the previous non-inline one
            // before the key is checked.
            ovpnConfig.TlsCrypt = previousTlsKey;
        }

        connectionCopy.Config = ovpnConfig;
        // The auth-file check runs after the config is set on the copy but before the handler is
        // called, so a missing file stops the update.
        CheckAuthUserPass(ovpnConfig);
        // The TLS crypt key is set last, from the final config value that may already hold the
        // previous path.
        connectionCopy = CheckTlsCrypt(ovpnConfig, connectionCopy);
        return connectionCopy;
    }

    /// <inheritdoc/>
    protected override async Task ExecuteAsync(object? parameter)
    {
        if (_editorViewModel is not SslVpnEditContentControlVm editorVm)
        {
            throw new InvalidOperationException("Wrong view was provided.");
        }

        // remove empty lines from the content, otherwise the config validation may fail.
        var input = Regex.Replace(editorVm.ConfigLines!, "^\\s*$(\\n|\\r|\\r\\n)", string.Empty, RegexOptions.Multiline);

        var validator = new Validator(_logProvider);
        // Any type other than OVPN is validated as WireGuard; the second argument is passed as
        // false.
        ValidatedConfig? validConfig = editorVm.ConnectionObject!.Connection.ImportType == ImportTypeEnum.Ovpn ? validator.IsValidOVPNConfig(input) : validator.IsValidWireguardConfig(input, false);

        // should never happen, unless IsValidOVPNConfig method creation
        // process has changed.
        if (validConfig.Config == null)
        {
            throw new GuidedStepException(ErrorCode.GUIDED_INVALID_SSL_VPN_CONFIG_NULL);
        }

        // throw exception, when the configuration is not valid.
        CheckValidity(validConfig);

        // Changes go to a copy; the stored connection stays as it was until both updates run.
        Connection? connection = new Connection(editorVm.ConnectionObject.Connection);
        if (editorVm.ConnectionObject!.Connection.ImportType == ImportTypeEnum.Ovpn)
        {
            connection = GetCheckedOVPNConnnection(validConfig, connection);
        }
        else
        {
            // set config.
            var wgConfig = (WireguardConfig)validConfig.Config;
            // WireGuard configs skip the auth-file and TLS crypt checks.
            connection.Config = wgConfig;
        }

        // The handler is updated before the store, so if it throws the store keeps the old config.
        await _connectionHandler.UpdateConnectionAsync(connection);
        await _connectionStore.UpdateConnectionAsync(connection);
    }
}
