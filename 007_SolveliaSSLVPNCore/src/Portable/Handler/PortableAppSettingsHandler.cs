using Solvelia.SSLVPN.Core.Portable.Data;
using Solvelia.SSLVPN.Core.Portable.DTOs;
using Solvelia.SSLVPN.Core.Portable.Extensions;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models.Settings;
using System.Security;

namespace Solvelia.SSLVPN.Core.Portable.Handler;

/// <summary>
/// Responsible for handling and storing settings in db.
/// </summary>
internal class PortableAppSettingsHandler : IAppSettingsHandler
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
	/// Provides access to the application settings.
	/// </summary>
	private readonly IDbAppSettingsService _dbAppSettingsService;

	/// <summary>
	/// Holds the defaults until Initialize replaces them from the database; getters return this
	/// reference, so callers see whatever was last assigned.
	/// </summary>
	private AppSettings _appSettings = new();

	private SystemSettings _systemSettings = new ();

	/// <summary>
	/// Event to notify if the app settings has changed.
	/// </summary>
	public event Action? AppSettingsChanged;

	/// <summary>
	/// Event to notify if the system settings has changed.
	/// </summary>
	public event Action? SystemSettingsChanged;

	/// <inheritdoc/>
	public AppSettings Settings => _appSettings;

	/// <inheritdoc/>
	public SystemSettings SystemSettings => _systemSettings;

	/// <summary>
	/// Default constructor. Is used to build a new instance of <see cref="PortableAppSettingsHandler"/> class.
	/// </summary>
	/// <param name="clientLogger">Provides file logging.</param>
	/// <param name="dbAppSettingsService">Provides access to database settings.</param>
	/// <param name="portableStore">Provides access to application data.</param>
	public PortableAppSettingsHandler(IClientLogger clientLogger, IDbAppSettingsService dbAppSettingsService, IPortableStore portableStore)
	{
		_clientLogger = clientLogger;
		_dbAppSettingsService = dbAppSettingsService;
		_portableStore = portableStore;
	}

	/// <summary>
	/// Handle updated app settings.
	/// </summary>
	/// <param name="appSettings">Contains updated app settings.</param>
	private void OnUpdatedAppSettings(AppSettings appSettings)
	{
		// The field is replaced before the event fires so handlers reading Settings observe the
		// new values.
		_appSettings = appSettings;
		AppSettingsChanged?.Invoke();
	}

	/// <summary>
	/// Handle updated system settings.
	/// </summary>
	/// <param name="systemSettings">Contains updated system settings.</param>
	private void OnUpdatedSysSettings(SystemSettings systemSettings)
	{
		// Same order as for app settings: assign first, then notify, so subscribers read the
		// updated SystemSettings.
		_systemSettings = systemSettings;
		SystemSettingsChanged?.Invoke();
	}

	/// <summary>
	/// Unprotect app settings.
	/// </summary>
	/// <param name="appSettingsDTO">Contains full profile appsettings data.</param>
	private AppSettings UnrotectAppSettings(PortableSettingsDTO appSettingsDTO)
	{
		// The password is copied into a local because the crypto extension takes it by ref;
		// passing the store property directly is not possible.
		var passCopy = _portableStore.AppPassword;
		// Id is excluded from decryption because it stays in plain form as the row key.
		appSettingsDTO.AesProtectUnprotectProperties(ref passCopy, false, nameof(PortableSettingsDTO.Id));
		return appSettingsDTO.ToAppSettings();
	}

	/// <summary>
	/// Protect app settings.
	/// </summary>
	/// <param name="appSettings">Contains raw profile appsettings.</param>
	private PortableSettingsDTO ProtectAppSettings(AppSettings appSettings)
	{
		// The DTO is built first and then encrypted in place; the caller's AppSettings object is
		// never encrypted, so it can be kept in memory as is.
		var appSettingsDTO = PortableSettingsDTO.ToDTO(appSettings);
		var passCopy = _portableStore.AppPassword;
		// Id is excluded from encryption so the stored row can still be found by its key.
		appSettingsDTO.AesProtectUnprotectProperties(ref passCopy, true, nameof(PortableSettingsDTO.Id));
		return appSettingsDTO;
	}

	/// <summary>
	/// Unprotect system settings.
	/// </summary>
	/// <param name="settingsDTO">Contains full profile system settings data.</param>
	private SystemSettings UnrotectSysSettings(PortableSystemSettingsDTO settingsDTO)
	{
		var passCopy = _portableStore.AppPassword;
		settingsDTO.AesProtectUnprotectProperties(ref passCopy, false, nameof(PortableSystemSettingsDTO.Id));
		return settingsDTO.ToSystemSettings();
	}

	/// <summary>
	/// Protect system settings.
	/// </summary>
	/// <param name="sysSettings">Contains raw profile system settings data.</param>
	private PortableSystemSettingsDTO ProtectSysSettings(SystemSettings sysSettings)
	{
		var settingsDTO = PortableSystemSettingsDTO.ToDTO(sysSettings);
		var passCopy = _portableStore.AppPassword;
		// Encrypts every property except Id, matching the exclusion used when reading it back.
		settingsDTO.AesProtectUnprotectProperties(ref passCopy, true, nameof(PortableSystemSettingsDTO.Id));
		return settingsDTO;
	}

	/// <summary>
	/// Set protected app settings data async.
	/// </summary>
	/// <param name="appSettings">Contains raw app settings data.</param>
	private async ValueTask SetProtectedAppSettingsAsync(AppSettings appSettings)
	{
		var appSetingsDTO = ProtectAppSettings(appSettings);

		if (appSetingsDTO is null)
		{
			await _clientLogger.LogWarning("Settings could not be updated");
			return;
		}

		// The in-memory settings and the event only change after the database write succeeds, so
		// memory and disk never diverge on a failed save.
		if (!await _dbAppSettingsService.AddSettingsAsync(appSetingsDTO))
		{
			await _clientLogger.LogWarning("Settings could not be updated");
			return;
		}

		// Stores the unencrypted object, not the DTO, so Settings always holds readable values.
		OnUpdatedAppSettings(appSettings);
	}

	/// <summary>
	/// Set protected system settings data async.
	/// </summary>
	/// <param name="systemSettings">Contains raw system settings data.</param>
	private async ValueTask SetProtectedSysSettingsAsync(SystemSettings systemSettings)
	{
		var sysSettingsDTO = ProtectSysSettings(systemSettings);

		if (sysSettingsDTO is null)
		{
			await _clientLogger.LogWarning("Settings could not be updated");
			return;
		}

		if (!await _dbAppSettingsService.AddSystemSettingsAsync(sysSettingsDTO))
		{
			await _clientLogger.LogWarning("Settings could not be updated");
			return;
		}

		// Reached only after a successful write; a failed write leaves the previous system
		// settings in place.
		OnUpdatedSysSettings(systemSettings);
	}

	/// <summary>
	/// Set unprotected app settings data async.
	/// </summary>
	/// <param name="appSettings">Contains raw app settings data.</param>
	private async ValueTask SetUnprotectedAppSettingsAsync(AppSettings appSettings)
	{
		var appSettingsDTO = PortableSettingsDTO.ToDTO(appSettings);

		if (!await _dbAppSettingsService.AddSettingsAsync(appSettingsDTO))
		{
			await _clientLogger.LogWarning("Settings could not be updated");
			return;
		}

		OnUpdatedAppSettings(appSettings);
	}

	/// <summary>
	/// Set unprotected system settings data async.
	/// </summary>
	/// <param name="systemSettings">Contains raw system settings data.</param>
	private async ValueTask SetUnprotectedSysSettingsAsync(SystemSettings systemSettings )
	{
		var sysSettingsDTO = PortableSystemSettingsDTO.ToDTO(systemSettings);

		if (!await _dbAppSettingsService.AddSystemSettingsAsync(sysSettingsDTO))
		{
			await _clientLogger.LogWarning("Settings could not be updated");
			return;
		}

		// Unprotected path: no encryption step, but the same rule that memory updates only after
		// the database accepts the row.
		OnUpdatedSysSettings(systemSettings);
	}

	/// <summary>
	/// Initialize app settings.
	/// </summary>
	private async ValueTask InitializeAppSettingsAsync()
	{
		// A missing row leaves the default AppSettings in place and is logged as an error.
		var appSettingsDTO = _dbAppSettingsService.GetSettings();

		if (appSettingsDTO is null)
		{
			await _clientLogger.LogError("Failed read settings");
			return;
		}

		// The stored row is decrypted only when the portable store reports encryption; reading an
		// encrypted row as plain would yield ciphertext values.
		if (_portableStore.IsEncrypted)
		{
			_appSettings = UnrotectAppSettings(appSettingsDTO);
			return;
		}

		_appSettings = appSettingsDTO.ToAppSettings();
	}

	/// <summary>
	/// Initialize sys settings.
	/// </summary>
	private async ValueTask InitializeSysSettingsAsync()
	{
		var systemSettingsDTO = _dbAppSettingsService.GetSysSettings();

		// No row is an expected state for a fresh install, so defaults are kept and only warnings
		// are written.
		if (systemSettingsDTO is null)
		{
			await _clientLogger.LogWarning("Using default settings, this error can occure if no system settings where made");
			await _clientLogger.LogWarning("Current avaliable system setting is 'Prevent DNS leaks'");
			return;
		}

		if (_portableStore.IsEncrypted)
		{
			_systemSettings = UnrotectSysSettings(systemSettingsDTO);
			return;
		}

		_systemSettings = systemSettingsDTO.ToSystemSettings();
	}

	/// <inheritdoc/>
	public async void Initialize()
	{
		// async void: callers cannot await this, so Settings may still hold defaults right after
		// the call returns, and exceptions are not observable by the caller.
		await InitializeAppSettingsAsync();
		await InitializeSysSettingsAsync();
	}

	/// <inheritdoc/>
	public async Task SetAppSettingsAsync(AppSettings appSettings)
	{
		// The encryption flag is read on every write, so a change of the flag affects the next
		// save without re-creating the handler.
		if (_portableStore.IsEncrypted)
		{
			await SetProtectedAppSettingsAsync(appSettings);
			return;
		}

		await SetUnprotectedAppSettingsAsync(appSettings);
	}

	/// <inheritdoc/>
	public async Task SetSystemSettingsAsync(SystemSettings systemSettings)
	{
		if (_portableStore.IsEncrypted)
		{
			await SetProtectedSysSettingsAsync(systemSettings);
			return;
		}

		await SetUnprotectedSysSettingsAsync(systemSettings);
	}

	/// <inheritdoc/>
	public Task SetProfile(Profiles.Profile profile)
	{
		// Profiles have no effect in the portable client; the call completes immediately.
		return Task.CompletedTask;
	}

	/// <inheritdoc/>
	public void SetSystemSettings(SystemSettings systemSettings)
	{
		// Replaces the system settings in memory only; nothing is written to the database here.
		_systemSettings = systemSettings;
		SystemSettingsChanged?.Invoke();
	}
}
