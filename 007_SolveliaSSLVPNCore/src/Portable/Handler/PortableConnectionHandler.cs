using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Core.Portable.Data;
using Solvelia.SSLVPN.Core.Portable.DTOs;
using Solvelia.SSLVPN.Core.Portable.Extensions;
using Solvelia.SSLVPN.Core.Portable.Services;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Core.Validation;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using System.Security;
using Solvelia.SSLVPN.Verification;

namespace Solvelia.SSLVPN.Core.Portable.Handler;

/// <summary>
/// Responsible for handling connections and hardware specific system settings.
/// </summary>
internal class PortableConnectionHandler : PortableConnectionHandlerBase, IConnectionHandler
{
	/// <summary>
	/// Required for logging.
	/// </summary>
	private readonly IClientLogger _clientLogger;

	/// <summary>
	/// Portable client store.
	/// </summary>
	private readonly IPortableStore _portableStore;

	/// <summary>
	/// Provides access to database tools.
	/// </summary>
	private readonly IDbConnectionsService _dbConnectionsService;

	/// <summary>
	/// Handles validations for connection objects.
	/// </summary>
	private readonly IValidation _validator;

	/// <summary>
	/// Handles process of converting from string to connection object.
	/// </summary>
	private readonly IImportData _importData;

	/// <summary>
	/// Handles process of converting connection object to string.
	/// </summary>
	private readonly IExportData _exportData;

	/// <summary>
	/// Provides settings of application.
	/// </summary>
	private readonly IAppSettingsHandler _appSettingsHandler;

	/// <summary>
	/// Provides functionality to handle connectors.
	/// </summary>
	private readonly IPortableConnectorService _portableConnectorService;

	/// <summary>
	/// Avoids that 'client settings' are loaded twice.
	/// </summary>
	private bool _initializingClientConnections = false;

	/// <summary>
	/// connectionStore is accepted but not kept; storage goes through the database service and the
	/// base class.
	/// </summary>
	public PortableConnectionHandler(IClientLogger portableLogger, IConnectionStore connectionStore, IPortableStore portableStore, IDbConnectionsService dbConnectionsService, IValidation validator, IImportData importData, IExportData exportData, IAppSettingsHandler appSettingsHandler, IPortableConnectorService portableConnectorService) : base(portableStore, dbConnectionsService)
	{
		_clientLogger = portableLogger;
		_portableStore = portableStore;
		_dbConnectionsService = dbConnectionsService;
		_validator = validator;
		_importData = importData;
		_exportData = exportData;
		_appSettingsHandler = appSettingsHandler;
		_portableConnectorService = portableConnectorService;
	}

	/// <summary>
	/// Get and unrotect connections from database.
	/// </summary>
	private async Task<IEnumerable<Connection>> GetAndUnprotectConnectionsAsync()
	{
		var protectedConnections = new List<Connection>();

		try
		{
			// Counts entries whose decryption produced no object, reported in one error after the
			// loop.
			var failedUnprotect = 0;

			foreach (var protectedConnectionDTO in await _dbConnectionsService.GetConnectionsAsync())
			{
				ConnectionSafeDTO connection = new();
				var passCopy = _portableStore.AppPassword;
				// Decrypts the database DTO into the new ConnectionSafeDTO; a fresh password copy
				// is taken each iteration because it is passed by ref.
				AesCryptoExtension.AesUnportectToSecureStringObject(ref passCopy, protectedConnectionDTO, connection);

				if (connection is null)
				{
					failedUnprotect++;
				}
				else
				{
					// The Connection is created before the safe DTO is disposed, so it must not
					// depend on the DTO's secure strings staying alive.
					protectedConnections.Add(connection.ToConnection());

					connection?.Dispose();
				}
			}

			if (failedUnprotect > 0)
			{
				await _clientLogger.LogError($"Failed read '{failedUnprotect}' connections");
			}

			var result = new List<Connection>();

			// OrderByDescending on a bool puts true before false and is stable, so connections are
			// sorted by name with the last used connection moved to the front. Example: A, B(last), C
			// becomes B, A, C.
			result.AddRange(
				protectedConnections.OrderBy(connection => connection.Name)
					.OrderByDescending(connection => connection.Id.Equals(_appSettingsHandler.Settings.LastConnection))
			);

			return result;
		}
		finally
		{
			// The result list is a separate copy, so clearing the working list in finally does not
			// empty what the caller receives.
			protectedConnections.Clear();
			protectedConnections.Capacity = 0;
		}
	}

	/// <summary>
	/// Get connections from database.
	/// </summary>
	private async Task<IEnumerable<Connection>> GetConnectionsAsync()
	{
		var connections = new List<Connection>();

		try
		{
			foreach (var connection in await _dbConnectionsService.GetConnectionsAsync())
			{
				connections.Add(connection.ToConnection());
			}

			var result = new List<Connection>();

			result.AddRange(connections.OrderBy(connection => connection.Name)
				.OrderByDescending(connection => connection.Id.Equals(_appSettingsHandler.Settings.LastConnection)));

			return result;
		}
		catch (Exception ex)
		{
			// Errors are logged and an empty list returned instead of throwing, unlike the
			// encrypted path, which lets exceptions propagate.
			await _clientLogger.LogError("Failed load connections, exception: '" + ex.Message + "'");
			return [];
		}
		finally
		{
			connections.Clear();
			connections.Capacity = 0;
		}
	}
	/// <summary>
	/// Add a new connection to client.
	/// </summary>
	/// <exception cref="InvalidConnectionOperationException"></exception>
	public async Task AddConnectionAsync(Connection connection)
	{
		await AddConnectionToDbAsync(connection);
	}

	/// <summary>
	/// Update a connection.
	/// </summary>
	/// <exception cref="InvalidConnectionOperationException"></exception>
	public async Task UpdateConnectionAsync(Connection connection)
	{
		await UpdateConnectionToDbAsync(connection);
	}

	/// <summary>
	/// Remove a connection.
	/// </summary>
	public async Task RemoveConnectionAsync(Connection connection)
	{
		await _dbConnectionsService.DeleteConnectionAsync(connection.Id);
	}

	/// <summary>
	/// Update username and password for a connection.
	/// </summary>
	public async Task UpdateCredentialsAsync(Connection connection, SecureString? userName, SecureString? password)
	{
		// The new Connection gets copies because the caller's SecureStrings are cleared just
		// below.
		connection.UserName = userName?.Copy();
		connection.UserPass = password?.Copy();

		// Both flags are set to true even when the given value is null.
		connection.HasUserName = true;
		connection.HasUserPass = true;

		userName?.Clear();
		password?.Clear();

		await UpdateConnectionAsync(connection);
	}

	/// <summary>
	/// Delete username and password for a connection.
	/// </summary>
	public async Task DeleteUserCredentialsAsync(Connection connection)
	{
		connection.HasUserPass = false;
		connection.HasUserName = false;
		connection.UserName?.Clear();
		connection.UserPass?.Clear();
		// Without stored credentials the connection cannot reconnect or start on its own, so both
		// options are switched off.
		connection.AutoReconnect = false;
		connection.ConnectOnStartup = false;
		await UpdateConnectionToDbAsync(connection);
	}

	/// <summary>
	/// Returns the instance of new avaliable connector.
	/// </summary>
	private IConnector GetFreeConnector(Connection connection)
	{
		// Picks a free slot index first; the connector is created for that slot and bound to this
		// connection.
		int index = _portableConnectorService.FindFreeConnector();
		return _portableConnectorService.CreateConnector(index, connection);
	}

	/// <summary>
	/// Start auto connect to vpn.
	/// </summary>
	public async Task AutoConnectToAsync(Connection connection)
	{
		await _portableConnectorService.AutoConnectAsync(connection, GetFreeConnector(connection));
	}

	/// <summary>
	/// Start connect to vpn.
	/// </summary>
	public async Task ConnectToAsync(Connection connection)
	{
		await _portableConnectorService.ConnectAsync(connection, GetFreeConnector(connection));
	}

	/// <inheritdoc/>
	public async Task DisconnectFromAsync(Connection connection)
	{
		await _portableConnectorService.DisconnectAsync(connection.Id);
	}

	/// <inheritdoc/>
	public async Task DisconnectFromAllAsync()
	{
		await _portableConnectorService.CloseAllVpnConnectionsAsync();
	}

	/// <inheritdoc/>
	public async Task ExportConnectionAsync(Connection connection)
	{
		var connectionDTO = connection.ToSafeDTO();

		if (!await _exportData.ExportConnectionAsync(connectionDTO))
		{
			// Export failure is reported as an exception carrying the connection id and name, not
			// as a return value.
			throw new InvalidExportOperationException(ErrorCode.CONNHANDLER_EXPORT, connection.Id, connection.Name);
		}
	}

	/// <summary>
	/// Import a connection.
	/// </summary>
	/// <param name="path">Path of the file to import.</param>
	/// <exception cref="InvalidImportOperationException"></exception>
	/// <exception cref="InvalidConnectionObjectException"></exception>
	public async Task<Connection> ImportConnectionAsync(ImportTypeEnum type, string path, string name, bool isSystemConection)
	{
		if (string.IsNullOrEmpty(path))
		{
			throw new InvalidImportOperationException(ErrorCode.CONNHANDLER_IMPORT_PATHNAME);
		}

		if (!File.Exists(path))
		{
			throw new InvalidImportOperationException(ErrorCode.CONNHANDLER_IMPORT_NOSUCHFILE);
		}

		// The name is checked before the file is parsed, so an invalid name fails without reading
		// the import file.
		if (!_validator.Validate("checkWindowsConvention", name))
		{
			throw new InvalidImportOperationException(ErrorCode.GUIDED_INVALID_NAMING_CONVERTION);
		}

		ConnectionDTO? connectionDTO = null;

		// Types other than OpenVPN and WireGuard leave the DTO null and end in the not-found
		// exception below.
		switch (type)
		{
			case Enumerations.ImportTypeEnum.Ovpn:
				await _clientLogger.LogInfo("Import Connection - Fetching OPVN connection data for " + name);
				connectionDTO = _importData.FromOvpn(path, name, isSystemConection);
				break;

			case Enumerations.ImportTypeEnum.Wireguard:
				await _clientLogger.LogInfo("Import Connection - Fetching WireGuard connection data for " + name);
				connectionDTO = _importData.FromWireguard(path, name, isSystemConection);
				break;
		}

		// A DTO without Id is treated the same as a failed import, since the Id is the database
		// key.
		if (connectionDTO is null || string.IsNullOrEmpty(connectionDTO.Id))
		{
			throw new InvalidConnectionObjectException(ErrorCode.CONNHANDLER_IMPORT_NOSUCHFILE);
		}

		var connection = connectionDTO.ToConnection();
		// The imported connection is stored immediately; the returned object is the same instance
		// that was saved.
		await AddConnectionToDbAsync(connection);

		return connection;
	}

	/// <summary>
	/// Get client connections.
	/// </summary>
	public async Task<IEnumerable<Connection>> InitializeConnectionsAsync()
	{
		// A second call while one is running returns an empty list rather than loading twice;
		// callers must treat empty as possibly "busy".
		if (_initializingClientConnections)
		{
			return [];
		}

		_initializingClientConnections = true;

		try
		{
			if (_portableStore.IsEncrypted)
			{
				return await GetAndUnprotectConnectionsAsync();
			}

			return await GetConnectionsAsync();
		}
		finally
		{
			// The flag is reset in finally so a failed load does not block later calls.
			_initializingClientConnections = false;
		}
	}

	/// <summary>
	/// Handle a context menu connection change.
	/// </summary>
	/// <param name="connection">The changed connection.</param>
	public async Task UpdateConnectionContextAsync(Connection connection)
	{
		await UpdateConnectionToDbAsync(connection);
	}

	/// <summary>
	/// Removes a connection pin from database.
	/// </summary>
	public async Task DeletePinAsync(Connection connection)
	{
		// The pin is cleared before the reference is dropped so its content does not stay in
		// memory.
		connection.Pin?.Clear();
		connection.Pin = null;
		await UpdateConnectionToDbAsync(connection);
	}

	/// <summary>
	/// Send OTP token to connection object.
	/// </summary>
	/// <param name="OTP">The otp token object.</param>
	public Task SendOTPAsync(OTPDTO OTP)
	{
		IConnector? connector = _portableConnectorService.GetConnector(OTP.Id);

		// An OTP for a connection without a running connector throws ArgumentNullException.
		ArgumentNullException.ThrowIfNull(connector, nameof(connector));

		connector.SetOTPValue(OTP.OTPValue);

		return Task.CompletedTask;
	}

	/// <summary>
	/// Export connections.
	/// </summary>
	/// <param name="connections">Contains the network connections.</param>
	/// <param name="seperatedFiles">Split the files(True) or use one file(False).</param>
	public async Task<bool> MultiExportConnectionAsync(List<Connection> connections, bool seperatedFiles = true)
	{
		var connectionDTOs = new List<ConnectionSafeDTO>();

		foreach (var connection in connections)
		{
			connectionDTOs.Add(connection.ToSafeDTO());
		}

		return await _exportData.MultiExportConnectionAsync(connectionDTOs, seperatedFiles);
	}

	/// <summary>
	/// Not supported by PortableClient.
	/// </summary>
	/// <param name="connection">Contain network connection.</param>
	/// <exception cref="InvalidCastException">Always thrown.</exception>
	public Task ForcePinAsync(Connection connection)
	{
		// Always throws; pinning does not exist for the portable client.
		throw new InvalidCastException("Pinning connections is not supported for portable client");
	}
}
