/*
 * Keeps the client's app settings and system settings in memory and stores app settings in the
 * registry. It uses the synchronous pipe to have the service protect values before they are stored
 * and unprotect them after they are read. Loading runs once, triggered by the async pipe's
 * ConnectedEvent, and each change raises AppSettingsChanged or SystemSettingsChanged. SetProfile
 * applies a profile to both kinds of settings and reports success or the exception back to the
 * service.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Models.Responses;
using Solvelia.SSLVPN.Models.Settings;
using Solvelia.SSLVPN.Profiles;
using Solvelia.SSLVPN.RegistryProviders;

namespace Solvelia.SSLVPN.Core.Handler
{
    internal class AppSettingsHandler : IAppSettingsHandler
    {
        private readonly IProtectionPipeHandler _syncPipe;
        private readonly IAsyncPipeHandler _asyncPipe;
        private readonly IClientRegistryProvider _clientRegistryProvider;
        /// <summary>
        /// Set only after Initialize finishes without throwing, so a failed load is tried again on
        /// the next ConnectedEvent.
        /// </summary>
        private bool _initalized;

        public event Action? AppSettingsChanged;
        public event Action? SystemSettingsChanged;

        private AppSettings _appSettings = new();
        private SystemSettings _systemSettings = new();
        public AppSettings? Settings => _appSettings;
        public SystemSettings? SystemSettings => _systemSettings;

        public AppSettingsHandler(IProtectionPipeHandler syncPipe,
            IAsyncPipeHandler asyncPipe,
            IClientRegistryProvider clientRegistryProvider)
        {
            _syncPipe = syncPipe;
            _asyncPipe = asyncPipe;
            _clientRegistryProvider = clientRegistryProvider;
            _asyncPipe.ConnectedEvent += AsyncPipeConnectedEvent;
        }

        /// <summary>
        /// Exceptions from Initialize are swallowed here and never reach the pipe that raised the
        /// event; _initalized stays false after a failure.
        /// </summary>
        private void AsyncPipeConnectedEvent(object? sender, EventArgs e)
        {
            try
            {
                Initialize();
            }
            catch
            {

            }
        }

        private void OnAppSettingsChanged(AppSettings settings)
        {
            _appSettings = settings;
            AppSettingsChanged?.Invoke();
        }

        /// <summary>
        /// Converts to a DTO, marks its properties for protection and gets the protected copy back
        /// from the service. It writes that copy to the registry, and only then keeps the
        /// unprotected settings in memory and raises the event. A null pipe reply throws
        /// PIPE_SEND_FAILED before the registry or memory changes.
        /// </summary>
        private async ValueTask SetSettingsAsync(AppSettings appSettings)
        {
            var syncAppSetting = appSettings.ToDTO();
            syncAppSetting.ProtectUnprotectProperties(true);
            var result = _syncPipe.SendPipeCommand<AppSettingsDTO>(CommandTypes.CMD_PROTECT_APP_SETTINGS, PayloadTypes.SETTINGS_APP, syncAppSetting) ?? throw new InvalidSettingsObjectException(ErrorCode.PIPE_SEND_FAILED);
            await _clientRegistryProvider.AddSettings(result);
            OnAppSettingsChanged(appSettings);
        }

        public void Initialize()
        {
            if (_initalized) return;
            // Missing registry settings or a null pipe reply throw APPSETTINGS_NULL and leave the
            // handler uninitialized.
            var clientSettings = _clientRegistryProvider.GetSettings() ?? throw new InvalidSettingsObjectException(ErrorCode.APPSETTINGS_NULL);
            var syncSettings = _syncPipe.SendPipeCommand<AppSettingsDTO>(CommandTypes.CMD_UNPROTECT_APP_SETTINGS, PayloadTypes.SETTINGS_APP, clientSettings) ?? throw new InvalidSettingsObjectException(ErrorCode.APPSETTINGS_NULL);
            syncSettings.ProtectUnprotectProperties(false);
            _appSettings = syncSettings?.ToAppSettings() ?? new AppSettings();
            OnAppSettingsChanged(_appSettings);
            _initalized = true;
        }

        public async Task SetAppSettingsAsync(AppSettings appSettings)
        {
            await SetSettingsAsync(appSettings);
        }

        public async Task SetSystemSettingsAsync(SystemSettings systemSettings)
        {
            // Only sends the settings to the service; _systemSettings and SystemSettingsChanged
            // are left untouched.
            await _asyncPipe.SendPipeCommand(CommandTypes.CMD_SET_SYSTEM_SETTINGS, PayloadTypes.SETTINGS_SYSTEM, systemSettings);
        }

        /// <summary>
        /// App settings are saved before system settings change. A failure in either is sent back
        /// as an error response for CMD_APPLY_PROFILE instead of being thrown, and a failure while
        /// saving app settings leaves system settings unchanged.
        /// </summary>
        public async Task SetProfile(Profile profile)
        {
            try
            {
                await SetSettingsAsync(profile.UpdateAppSettings(_appSettings));
                SetSystemSettings(profile.UpdateSystemSettings(_systemSettings));
                await _asyncPipe.SendPipeCommand(CommandTypes.CMD_CLIENT_RESPONSE, PayloadTypes.CLIENT_RESPONSE, new ClientResponse(CommandTypes.CMD_APPLY_PROFILE, false, ErrorCode.SUCCESS));
            }
            catch (Exception ex)
            {
                await _asyncPipe.SendPipeCommand(CommandTypes.CMD_CLIENT_RESPONSE, PayloadTypes.CLIENT_RESPONSE, new ClientResponse(CommandTypes.CMD_APPLY_PROFILE, true, ex));
            }
        }

        /// <summary>
        /// Updates memory and raises the event without contacting the service.
        /// </summary>
        public void SetSystemSettings(SystemSettings systemSettings)
        {
            _systemSettings = systemSettings;
            SystemSettingsChanged?.Invoke();
        }
    }
}
