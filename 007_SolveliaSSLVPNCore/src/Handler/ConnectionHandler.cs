/*
 * Manages the client's VPN connection profiles. It loads them from the registry, has the service
 * remove its protection over the synchronous pipe, decrypts them into SecureString form, migrates
 * old configs, and forwards add, update, connect and credential commands to the service over the
 * asynchronous pipe. System connections are changed only through pipe commands. User connections
 * are protected first on the client, then by the service, and are then written to the registry.
 * _vpnConnections is rebuilt on each load, guarded by _initializingClientConnections. With split
 * DNS on, a connected connection waits in _connectionsWaitingForInterface until its adapter
 * reports an interface, and then an NRPT rule is sent.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Core.Extensions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Core.Validation;
using Solvelia.SSLVPN.DataMigration;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Logging;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Models.Nrpt;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Security;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using static Solvelia.SSLVPN.RegistryProviders.IRegistryBase;

namespace Solvelia.SSLVPN.Core.Handler
{
    internal class ConnectionHandler : IConnectionHandler
    {
        #region private members

        private readonly IClientLogger _clientLogger;
        /// <summary>
        /// Rebuilt by InitializeConnectionsAsync. CheckMigrationsAsync adds one entry for each
        /// connection that was unprotected successfully.
        /// </summary>
        private readonly List<Connection> _vpnConnections = [];
        private readonly IImportData _importData;
        private readonly IProtectionPipeHandler _syncPipe;
        private readonly IAsyncPipeHandler _asyncPipe;
        private readonly IClientRegistryProvider _clientRegistryProvider;
        private readonly IValidation _validator;
        private readonly IExportData _exportData;
        private readonly IAppSettingsHandler _appSettingsHandler;
        /// <summary>
        /// Set only for the duration of a load and reset in its finally block. It stops overlapping
        /// loads, including those started by the async pipe reconnecting.
        /// </summary>
        private bool _initializingClientConnections = false;
        private readonly IConnectionStore _connectionStore;
        /// <summary>
        /// Connections connected while split DNS was on, each waiting for its adapter's
        /// InterfaceSetEvent. An entry is removed and its handler detached when that event is
        /// handled or unregistered.
        /// </summary>
        private List<ConnectionObject> _connectionsWaitingForInterface = [];

        #endregion

        #region constructor

        public ConnectionHandler(IClientLogger logProvider,
                                 IImportData importData,
                                 IProtectionPipeHandler syncPipe,
                                 IAsyncPipeHandler asyncPipe,
                                 IValidation validator,
                                 IExportData exportData,
                                 IAppSettingsHandler appSettingsHandler,
                                 IClientRegistryProvider clientRegistryProvider,
                                 IConnectionStore connectionStore)
        {

            _clientLogger = logProvider;
            _importData = importData;
            _exportData = exportData;
            _syncPipe = syncPipe;
            _asyncPipe = asyncPipe;
            _validator = validator;
            _appSettingsHandler = appSettingsHandler;
            _clientRegistryProvider = clientRegistryProvider;
            _connectionStore = connectionStore;

            // Connect and disconnect drive the NRPT rules. A pipe reconnect triggers a full
            // reload.
            _connectionStore.ConnectionConnected += OnConnectionConnected;
            _connectionStore.ConnectionDisconnected += OnConnectionDisconnected;
            _asyncPipe.ConnectedEvent += AsyncPipeConnectedEvent;
        }

        #endregion

        #region events

        /// <summary>
        /// Without this early check, a reconnect during a load would get the empty list that
        /// InitializeConnectionsAsync returns while busy, and that list would be pushed into the
        /// store.
        /// </summary>
        private async void AsyncPipeConnectedEvent(object? sender, EventArgs e)
        {
            if (_initializingClientConnections)
            {
                return;
            }

            await _connectionStore.IntializeConnectionsAsync(await InitializeConnectionsAsync());
        }

        private void OnConnectionDisconnected(ConnectionObject connectionObject)
        {
            // Sent fire-and-forget whatever the SplitDns setting is, so a rule added before the
            // setting was turned off is still removed on disconnect.
            _ = _asyncPipe.SendPipeCommand(CommandTypes.CMD_NRPT_REMOVE, PayloadTypes.STRING, connectionObject.Connection.Id);
        }

        private void OnConnectionConnected(ConnectionObject connectionObject)
        {
            // With split DNS off, the connection is never parked, so no NRPT rule is added for it.
            if (!_appSettingsHandler.SystemSettings.SplitDns)
            {
                //Disabled explicitly return
                return;
            }

            _connectionsWaitingForInterface.Add(connectionObject);
            connectionObject.Adapter.InterfaceSetEvent += OnAdapterSetEvent;
        }

        /// <summary>
        /// Removes the first waiting connection whose adapter has this device name and detaches the
        /// handler. It does nothing when no entry matches.
        /// </summary>
        private void UnregisterAdpaterEvent(string deviceName)
        {
            // the trigger could be called even if the connection was aborted during the 
            // the one second delay between our trigger function which triggers this function
            // hence we have to check if the connection still exists and if itsnt
            // we delete this event again as if the connection object was dum
            ConnectionObject? conObj = _connectionsWaitingForInterface.Where(con => con.Adapter.DeviceName == deviceName).FirstOrDefault();
            if (conObj != null)
            {
                _connectionsWaitingForInterface.Remove(conObj);
                conObj.Adapter.InterfaceSetEvent -= OnAdapterSetEvent;
            }
        }

        private void OnAdapterSetEvent(string deviceName)
        {
            // The setting is checked again because it may have been switched off after the
            // connection was parked. Unregistering then stops the handler from staying attached.
            if (!_appSettingsHandler.SystemSettings.SplitDns)
            {
                //We have to remove these events
                //because we dont know if the end user
                //enabled it in the middle of a connection 
                //and this would then trigger the event later
                UnregisterAdpaterEvent(deviceName);
                return;
            }

            //We have to check if the connection still exists
            //because this function gets triggered 1sec after the event is raised
            //mostly needed to wait for the interface to fully register in the host
            ConnectionObject? conObj = _connectionsWaitingForInterface.Where(con => con.Adapter.DeviceName == deviceName).FirstOrDefault();
            // A null result means the entry was already handled or removed for this device, so no
            // rule is sent.
            if (conObj == null)
            {
                return;
            }

            // Removing and detaching before sending means the rule is added at most once for each
            // parked connection.
            _connectionsWaitingForInterface.Remove(conObj);
            conObj.Adapter.InterfaceSetEvent -= OnAdapterSetEvent;

            //We dont need to validate the config because of the 
            //checks in the beginning of the sendPipeCommand function
            if (!String.IsNullOrEmpty(conObj.Adapter.DnsSuffix) && conObj.Adapter.Interface != null)
            {
                string ConnectionId = conObj.Connection.Id;
                string InterfaceName = conObj.Adapter.Interface.Name;
                string InterfaceId = conObj.Adapter.Interface.Id;
                List<string> DnsServers = new();
                // The rule's DNS servers are the addresses currently set on the interface, turned
                // into strings.
                DnsServers.AddRange(conObj.Adapter.Interface.GetIPProperties().DnsAddresses.Select(ip => ip.ToString()));
                // The suffix gets a leading dot: "corp" becomes ".corp".
                NrptConnectionObject nrptConnectionObject = new(ConnectionId, InterfaceName, InterfaceId, DnsServers, "." + conObj.Adapter.DnsSuffix);
                _ = _asyncPipe.SendPipeCommand(CommandTypes.CMD_NRPT_ADD, PayloadTypes.RULESET, nrptConnectionObject);
            }
        }

        #endregion

        #region helper
        /// <summary>
        /// Every path adds exactly one connection to _vpnConnections. If no migration is needed,
        /// the input is added. If migration succeeds, the migrated result is added. If migration
        /// returns null, the error is logged and the original unmigrated connection is still added,
        /// so it stays listed.
        /// </summary>
        private async Task CheckMigrationsAsync(ConnectionSafeDTO connectionSafeDTO)
        {
            IMigrator<ConnectionSafeDTO> connectionMigrator = MigratorFactory.CreateSslVpnConfigMigrator();

            if (!connectionMigrator.IsMigrationNeeded(connectionSafeDTO))
            {
                _vpnConnections.Add(connectionSafeDTO.ToConnection());
                return;
            }

            ConnectionSafeDTO? unprotectedMigratedConnectionSafeDTO
                = await connectionMigrator.TryMigrateAsync(connectionSafeDTO, AddUserConnectionAsync);
            
            if (unprotectedMigratedConnectionSafeDTO == null)
            {
                await _clientLogger.LogError($"Failed migrate connection config'{connectionSafeDTO.Name}', check you auth-user-pass settings", string.Empty);
                _vpnConnections.Add(connectionSafeDTO.ToConnection());
                return;
            }

            _vpnConnections.Add(unprotectedMigratedConnectionSafeDTO.ToConnection());
            return;
        }

        /// <summary>
        /// The service has already removed its own protection. This step removes the user-context
        /// DPAPI layer into the SecureString fields, then migrates and collects the result.
        /// </summary>
        private async Task UnprotectWithUserContextAndAddAsync(ConnectionDTO systemUnprotectedDTO)
        {
            ConnectionSafeDTO unprotectedConnectionSafeDTO = new ConnectionSafeDTO();
            DPAPIObjectDecrypter.UnprotectToSecureStringObject(systemUnprotectedDTO, unprotectedConnectionSafeDTO);
            await CheckMigrationsAsync(unprotectedConnectionSafeDTO);
        }

        /// <summary>
        /// System credentials are held by the service, so deletion is only requested over the pipe.
        /// </summary>
        private async Task DeleteSystemUserCredentials(Connection connection)
        {
            ConnectionSafeDTO connectionSafeDTO
                = connection.ToSafeDTO();

            await _asyncPipe.SendDataCommand(CommandTypes.CMD_SYSCONNECTION_DELETE_USER_CREDENTIALS, PayloadTypes.CONNECTION_DTO, connectionSafeDTO);
        }

        /// <summary>
        /// The reverse of the load path. The client first protects the connection with DPAPI in
        /// user context, then the service adds its layer over the synchronous pipe. Only the doubly
        /// protected result is written to the registry. If the service returns null, an
        /// InvalidOperationException is thrown and nothing is written.
        /// </summary>
        private async Task AddUserConnectionAsync(ConnectionSafeDTO connectionSafeDTO)
        {
            ConnectionDTO protectedConnectionDTO = new ConnectionDTO();
            DPAPIObjectEncrypter.ProtectSecureStringToObject(connectionSafeDTO, protectedConnectionDTO);
            ConnectionDTO protectedSystemConnectionDTO =
                    _syncPipe.SendPipeCommand<ConnectionDTO>(CommandTypes.CMD_PROTECT_CONNECTION, PayloadTypes.CONNECTION_DTO, protectedConnectionDTO)
                            ?? throw new InvalidOperationException("Failed update '" + connectionSafeDTO.Name + "'");

            await _clientRegistryProvider.AddConnection(protectedSystemConnectionDTO);
        }

        /// <summary>
        /// Used for both adding and rewriting a connection. It stamps Version "1.0" on the caller's
        /// object before converting it. System connections are sent to the service; user
        /// connections go through AddUserConnectionAsync.
        /// </summary>
        private async Task AddConnection(Connection connection)
        {
            if (connection == null)
            {
                throw new InvalidConnectionObjectException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY);
            }

            connection.Version = "1.0";
            ConnectionSafeDTO connectionSafeDTO = connection.ToSafeDTO();

            if (connection.IsSystemConnection)
            {
                await _asyncPipe.SendDataCommand(CommandTypes.CMD_SYSCONNECTION_ADD, PayloadTypes.CONNECTION_DTO, connectionSafeDTO);
                return;
            }

            await AddUserConnectionAsync(connectionSafeDTO);
        }

        /// <summary>
        /// Updates of system connections go only to the service. Nothing is written locally.
        /// </summary>
        private async Task UpdateSystemConnectionAsync(Connection connection)
        {
            if (connection == null)
            {
                throw new InvalidConnectionObjectException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY);
            }

            ConnectionSafeDTO connectionDTO = connection.ToSafeDTO();
            await _asyncPipe.SendDataCommand(CommandTypes.CMD_SYSCONNECTION_UPDATED, PayloadTypes.CONNECTION_DTO, connectionDTO);
        }

        /// <summary>
        /// Turns the imported TLS crypt and auth key strings into SecureStrings. A key that doesn't
        /// start with "-----BEGIN" goes through _importData.GetTlsKey. A key that does start with
        /// it is trimmed and copied char by char as-is. An empty key leaves the field produced by
        /// ToConnection unchanged. The connectionDTO passed in is modified.
        /// </summary>
        private Connection SecureImportedTlsKeys(ConnectionDTO connectionDTO)
        {
            bool isTlsCryptValid = false;
            bool isTlsAuthValid = false;

            SecureString? secureTlsCrypt = null;
            SecureString? secureTlsAuth = null;

            if (!string.IsNullOrEmpty(connectionDTO.TlsCryptKey) && !connectionDTO.TlsCryptKey.StartsWith("-----BEGIN"))
            {
                connectionDTO.TlsCryptKey += "\n";
                isTlsCryptValid = true;
            }

            if (!string.IsNullOrEmpty(connectionDTO.TlsAuthKey) && !connectionDTO.TlsAuthKey.StartsWith("-----BEGIN"))
            {
                connectionDTO.TlsAuthKey += "\n";
                isTlsAuthValid = true;
            }

            if (isTlsCryptValid)
            {
                connectionDTO.TlsCryptKey = connectionDTO.TlsCryptKey.Trim();
                secureTlsCrypt = _importData.GetTlsKey(connectionDTO.TlsCryptKey);
            }
            else if (!string.IsNullOrEmpty(connectionDTO.TlsCryptKey))
            {
                // Example: "-----BEGIN ..." text with trailing whitespace takes this branch and is
                // stored trimmed, without calling GetTlsKey.
                SecureString tlsKey = new SecureString();
                char[] chars = connectionDTO.TlsCryptKey.Trim().ToCharArray();
                secureTlsCrypt = tlsKey.AppendChars(ref chars);
            }

            if (isTlsAuthValid)
            {
                connectionDTO.TlsAuthKey = connectionDTO.TlsAuthKey.Trim();
                secureTlsAuth = _importData.GetTlsKey(connectionDTO.TlsAuthKey);
            }
            else if (!string.IsNullOrEmpty(connectionDTO.TlsAuthKey))
            {
                SecureString tlsKey = new SecureString();
                char[] chars = connectionDTO.TlsAuthKey.Trim().ToCharArray();
                secureTlsAuth = tlsKey.AppendChars(ref chars);
            }

            var secureConnection = connectionDTO.ToConnection();

            // The key fields are overwritten only when a SecureString was produced.
            if (secureTlsCrypt != null)
            {
                secureConnection.TlsCryptKey = secureTlsCrypt;
            }

            if (secureTlsAuth != null)
            {
                secureConnection.TlsAuthKey = secureTlsAuth;
            }

            return secureConnection;
        }

        /// <summary>
        /// Tells the service that the file at importPath was imported under connectionName.
        /// </summary>
        private async Task SaveConfigAsAlreadyImported(string connectionName, string importPath)
        {
            ConnectionMigratedDTO connectionMigratedDTO = new() { ConnectionName = connectionName, ImportPath = importPath };
            await _asyncPipe.SendPipeCommand(CommandTypes.CMD_CONNECTION_MIGRATED, PayloadTypes.CONNECTION_MIGRATED_DTO, connectionMigratedDTO);
        }

        #endregion

        #region public members

        public async Task<IEnumerable<Connection>> InitializeConnectionsAsync()
        {
            // These two early returns sit before the try block, so the finally block does not
            // clear a flag held by a load already running.
            if (!_syncPipe.IsConnected)
            {
                await _clientLogger.LogInfo("Failed initializing user connectons, pipe is not connected", string.Empty);
                return [];
            }

            if (_initializingClientConnections)
            {
                await _clientLogger.LogInfo("Already loading connections", string.Empty);
                return [];
            }

            _initializingClientConnections = true;

            try
            {
                // The list is cleared after the guards, so a rejected call never empties the
                // results of a running load.
                _vpnConnections.Clear();

                IEnumerable<ConnectionDTO>? VPNConnections = _clientRegistryProvider.GetConnections();

                if (VPNConnections == null)
                {
                    // This return is inside the try block, so the finally block still resets the
                    // flag.
                    return [];
                }

                int failedUnprotect = 0;

                foreach (var VPNConnection in VPNConnections)
                {
                    // The service removes its protection synchronously. A null reply counts as a
                    // failure, and that connection is skipped instead of ending the load.
                    ConnectionDTO? unprotectedSystemConnectionDTO =
                    _syncPipe.SendPipeCommand<ConnectionDTO>
                    (CommandTypes.CMD_UNPROTECT_CONNECTION,
                     PayloadTypes.CONNECTION_DTO,
                     VPNConnection);

                    if (unprotectedSystemConnectionDTO == null)
                    {
                        failedUnprotect++;
                        continue;
                    }

                    await UnprotectWithUserContextAndAddAsync(unprotectedSystemConnectionDTO);
                }

                if (failedUnprotect > 0)
                {
                    // Failures are logged once, as a single count, after the loop.
                    await _clientLogger.LogError($"Failed read '{failedUnprotect}' connections", string.Empty);
                }

                // The connection of the last startup shall be moved into priority
                // list and all other connections have a lower priority
                return _vpnConnections.OrderByDescending(connection => connection.Id
                    .Equals(_appSettingsHandler.Settings.LastConnection)).ToList();
            }
            catch (Exception ex)
            {
                // Any exception ends the whole load with an empty list, even when some connections
                // were already read.
                await _clientLogger.LogError($"Something went wrong, exception: '{ex.Message}'", string.Empty);
                return [];
            }
            finally
            {
                _initializingClientConnections = false;
            }
        }

        public async Task AddConnectionAsync(Connection connection)
        {
            await AddConnection(connection);
        }

        /// <summary>
        /// System connections use the service's update command. User connections are rewritten
        /// through the add path.
        /// </summary>
        public async Task UpdateConnectionAsync(Connection connection)
        {
            if (connection.IsSystemConnection)
            {
                await UpdateSystemConnectionAsync(connection);
            }
            else
            {
                await AddConnection(connection);
            }
        }

        /// <summary>
        /// Only user connections keep their context locally, so system connections are skipped
        /// without a message.
        /// </summary>
        public async Task UpdateConnectionContextAsync(Connection connection)
        {
            if (connection.IsSystemConnection)
            {
                return;
            }

            await AddConnection(connection);
        }

        /// <summary>
        /// System connections are removed by the service by Id. User connections are deleted from
        /// the registry, and then the import flag file for the connection's Name is removed from
        /// the application data folder.
        /// </summary>
        public async Task RemoveConnectionAsync(Connection connection)
        {
            if (connection.IsSystemConnection)
            {
                await _asyncPipe.SendPipeCommand(CommandTypes.CMD_SYSCONNECTION_REMOVE, PayloadTypes.STRING, connection.Id);
            }
            else
            {
                // Path.Combine with a single element just returns the ApplicationData folder.
                var profilePath
                    = Path.Combine(new string[]
                         {
                            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                         });

                StringBuilder flagFilePath
                    = new StringBuilder()
                        .Append(profilePath)
                        .Append("\\Solvelia VPN Client\\")
                        .Append("config\\")
                        .Append(connection.Name)
                        .Append("\\ImportedFlagFile.txt");

                // The registry entry is deleted before the file check, so an exception here leaves
                // the flag file in place.
                await _clientRegistryProvider.DeleteConnection(connection.Id);

                if (File.Exists(flagFilePath.ToString()))
                {
                    File.Delete(flagFilePath.ToString());
                }

                flagFilePath.Clear();
            }
        }

        /// <summary>
        /// Copies the given SecureStrings into the connection, then clears the caller's instances,
        /// so callers must not reuse them afterwards. The Has flags are set to true even when an
        /// argument is null.
        /// </summary>
        public async Task UpdateCredentialsAsync(Connection connection, SecureString? userName, SecureString? password)
        {
            connection.UserName = userName?.Copy();
            connection.UserPass = password?.Copy();
            connection.HasUserName = true;
            connection.HasUserPass = true;

            userName?.Clear();
            password?.Clear();

            if (connection.IsSystemConnection)
            {
                ConnectionSafeDTO connectionSafeDTO = connection.ToSafeDTO();
                await _asyncPipe.SendDataCommand(CommandTypes.CMD_SYSCONNECTION_UPDATED, PayloadTypes.CONNECTION_DTO, connectionSafeDTO);
                return;
            }

            await AddConnection(connection);
        }

        /// <summary>
        /// Clears the credential flags and contents and also turns off AutoReconnect,
        /// ConnectOnStartup and PreLogon, so these settings are persisted together with the
        /// removal.
        /// </summary>
        public async Task DeleteUserCredentialsAsync(Connection connection)
        {
            connection.HasUserPass = false;
            connection.HasUserName = false;

            connection.UserName?.Clear();
            connection.UserPass?.Clear();

            connection.AutoReconnect = false;
            connection.ConnectOnStartup = false;
            connection.PreLogon = false;

            if (connection.IsSystemConnection)
            {
                await DeleteSystemUserCredentials(connection);
                return;
            }

            // For user connections the registry credentials are deleted first. Then the whole
            // connection is rewritten with the cleared fields.
            await _clientRegistryProvider.DeleteUserCredentials(connection.Id);
            await AddConnection(connection);
        }

        /// <summary>
        /// The PIN is wiped and set to null before either path runs, so the object the caller holds
        /// no longer carries it.
        /// </summary>
        public async Task DeletePinAsync(Connection connection)
        {
            connection.Pin?.Clear();
            connection.Pin = null;

            if (connection.IsSystemConnection)
            {
                ConnectionSafeDTO connectionSafeDTO = connection.ToSafeDTO();
                await _asyncPipe.SendDataCommand(CommandTypes.CMD_SYSCONNECTION_DELETE_PIN, PayloadTypes.CONNECTION_DTO, connectionSafeDTO);
                return;
            }

            _clientRegistryProvider.DeletePin(connection.Id);
            await AddConnection(connection);
        }

        public async Task SendOTPAsync(OTPDTO OTP)
        {
            await _asyncPipe.SendDataCommand(CommandTypes.CMD_SENT_OTP, PayloadTypes.DTO_OTP, OTP);
        }

        /// <summary>
        /// Has the same behavior as a manual connect, including the skip when the connection is
        /// already active.
        /// </summary>
        public async Task AutoConnectToAsync(Connection connection)
        {
            await ConnectToAsync(connection);
        }

        /// <summary>
        /// Already active connections are skipped silently. The whole safe DTO is sent so the
        /// service has everything it needs to connect.
        /// </summary>
        public async Task ConnectToAsync(Connection connection)
        {
            if (connection.HasActiveStatus())
            {
                return;
            }

            ConnectionSafeDTO connectionSafeDTO = connection.ToSafeDTO();
            await _asyncPipe.SendDataCommand(CommandTypes.CMD_CONNECT, PayloadTypes.CONNECTION_DTO, connectionSafeDTO);
        }

        public async Task DisconnectFromAsync(Connection connection)
        {
            // Unlike ConnectToAsync, a call on an inactive connection throws instead of returning.
            if (!connection.HasActiveStatus())
            {
                throw new InvalidConnectionOperationException(
                    ErrorCode.CONNHANDLER_ALREADY_DISCONNECTED, "");
            }

            await _asyncPipe.SendPipeCommand(CommandTypes.CMD_DISCONNECT, PayloadTypes.STRING, connection.Id);
        }

        public async Task DisconnectFromAllAsync()
        {
            // The payload is empty because the command targets every connection.
            await _asyncPipe.SendPipeCommand(CommandTypes.CMD_DISCONNECT_ALL, PayloadTypes.STRING, string.Empty);
        }

        /// <summary>
        /// Checks are made in this order: a non-empty path, an existing file, and a name that
        /// passes the "checkWindowsConvention" rule. Each failure throws its own error code.
        /// </summary>
        public async Task<Connection> ImportConnectionAsync(ImportTypeEnum type, string? path, string name, bool isSystemConection)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidImportOperationException(ErrorCode.CONNHANDLER_IMPORT_PATHNAME);
            }

            if (!File.Exists(path))
            {
                throw new InvalidImportOperationException(ErrorCode.CONNHANDLER_IMPORT_NOSUCHFILE);
            }

            if (!_validator.Validate("checkWindowsConvention", name))
            {
                throw new InvalidImportOperationException(ErrorCode.DIALOG_RENAME_ERROR_WINDOWS_CONVENTION);
            }

            ConnectionDTO? connectionDTO = null;

            // Import types other than Ovpn and Wireguard leave connectionDTO null, which leads to
            // the missing-or-format error below.
            switch (type)
            {
                case ImportTypeEnum.Ovpn:
                    await _clientLogger.LogInfo("Import Connection - Fetching OPVN connection data for " + name, string.Empty);
                    connectionDTO = _importData.FromOvpn(path, name, isSystemConection);
                    break;
                case ImportTypeEnum.Wireguard:
                    await _clientLogger.LogInfo("Import Connection - Fetching WireGuard connection data for " + name, string.Empty);
                    connectionDTO = _importData.FromWireguard(path, name, isSystemConection);
                    break;
            }

            // A parsed DTO without an Id counts as invalid too.
            if (connectionDTO == null || String.IsNullOrEmpty(connectionDTO.Id))
            {
                throw new InvalidConnectionObjectException(ErrorCode.CONNHANDLER_IMPORT_MISSING_OR_FORMAT);
            }

            var securedTlsKeysConnection = SecureImportedTlsKeys(connectionDTO);

            // The config is marked as imported only after the connection was stored. If
            // AddConnection throws, the service is not told.
            await AddConnection(securedTlsKeysConnection);
            await SaveConfigAsAlreadyImported(securedTlsKeysConnection.Name, path);

            return securedTlsKeysConnection;
        }

        /// <summary>
        /// A false result from the exporter becomes an exception that carries the connection's Id
        /// and Name.
        /// </summary>
        public async Task ExportConnectionAsync(Connection connection)
        {
            ConnectionSafeDTO connectionSafeDTO = connection.ToSafeDTO();
            bool connectionExportResult = await _exportData.ExportConnectionAsync(connectionSafeDTO);

            if (!connectionExportResult)
            {
                throw new InvalidExportOperationException(
                    ErrorCode.CONNHANDLER_EXPORT, connection.Id, connection.Name);
            }
        }

        /// <summary>
        /// Converts every connection to its safe DTO and passes the exporter's bool result through
        /// instead of throwing. An empty list is forwarded as empty.
        /// </summary>
        public async Task<bool> MultiExportConnectionAsync(List<Connection> connections, bool seperatedFiles = true)
        {
            var sslvpnSafeConnections = new List<ConnectionSafeDTO>();

            foreach (var connection in connections)
            {
                sslvpnSafeConnections.Add(connection.ToSafeDTO());
            }

            return await _exportData.MultiExportConnectionAsync(sslvpnSafeConnections, seperatedFiles);
        }

        public async Task ForcePinAsync(Connection connection)
        {
            // The null check comes before ToSafeDTO, which would otherwise fail on a null
            // connection.
            if (connection == null)
            {
                throw new InvalidConnectionObjectException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY);
            }

            ConnectionSafeDTO connectionSafeDTO = connection.ToSafeDTO();
            await _asyncPipe.SendDataCommand(CommandTypes.CMD_FORCE_PIN, PayloadTypes.CONNECTION_DTO, connectionSafeDTO);
        }
        #endregion
    }
}
