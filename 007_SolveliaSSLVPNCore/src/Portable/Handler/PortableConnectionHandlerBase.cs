using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Core.Portable.Data;
using Solvelia.SSLVPN.Core.Portable.DTOs;
using Solvelia.SSLVPN.Core.Portable.Extensions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Core.Portable.Handler;

/// <summary>
/// Handles protect and unprotect related connections tasks.
/// </summary>
internal class PortableConnectionHandlerBase
{
	/// <summary>
	/// Portable client store.
	/// </summary>
	private readonly IPortableStore _portableStore;

	/// <summary>
	/// Provides access to database tools.
	/// </summary>
	private readonly IDbConnectionsService _dbConnectionsService;

	/// <summary>
	/// Not concrete.
	/// </summary>
	/// <param name="portableStore">Portable store instance.</param>
	/// <param name="dbConnectionsService">Database connection service instance.</param>
	public PortableConnectionHandlerBase(IPortableStore portableStore, IDbConnectionsService dbConnectionsService)
	{
		_portableStore = portableStore;
		_dbConnectionsService = dbConnectionsService;
	}

	/// <summary>
	/// Add protected connection to db.
	/// </summary>
	/// <param name="connection">The connection object.</param>
	/// <param name="isUpdate">Are we updating an existing connection?</param>
	private async Task AddProtectedConnectionAsync(Connection connection, bool isUpdate = false)
	{
		var connectionSafeDTO = connection.ToSafeDTO();

		var connectionDTO = new ConnectionDTO();
		var password = _portableStore.AppPassword;
		// Password copy passed by ref; the safe DTO is encrypted into a fresh ConnectionDTO, which
		// is what gets stored.
		AesCryptoExtension.AesPortectToSecureStringObject(ref password, connectionSafeDTO, connectionDTO);

		if (isUpdate)
		{
			await _dbConnectionsService.UpdateConnectionAsync(connectionDTO);
		}
		else
		{
			await _dbConnectionsService.AddConnectionAsync(connectionDTO);
		}

		// The safe DTO holds plain secrets and is disposed once written; if the database call
		// throws, this line is skipped.
		connectionSafeDTO?.Dispose();
	}

	/// <summary>
	/// Add connection to database.
	/// </summary>
	/// <exception cref="InvalidConnectionOperationException"></exception>
	protected async Task AddConnectionToDbAsync(Connection connection)
	{
		if (connection is null)
		{
			throw new InvalidConnectionOperationException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY);
		}

		// Every newly added connection is stamped with this version, whatever value it carried
		// before.
		connection.Version = "1.0";

		if (_portableStore.IsEncrypted)
		{
			await AddProtectedConnectionAsync(connection);
		}
		else
		{
			await _dbConnectionsService.AddConnectionAsync(connection.ToDTO());
		}
	}

	/// <summary>
	/// Update connection to database.
	/// </summary>
	/// <exception cref="InvalidConnectionOperationException"></exception>
	protected async Task UpdateConnectionToDbAsync(Connection connection)
	{
		if (connection is null)
		{
			throw new InvalidConnectionOperationException(ErrorCode.CONNECTION_OBJECT_IS_EMPTY);
		}

		// Updates follow the same encryption flag as adds, so a row is always written in the form
		// that matching reads expect.
		if (_portableStore.IsEncrypted)
		{
			await AddProtectedConnectionAsync(connection, true);
		}
		else
		{
			await _dbConnectionsService.UpdateConnectionAsync(connection.ToDTO());
		}
	}
}
