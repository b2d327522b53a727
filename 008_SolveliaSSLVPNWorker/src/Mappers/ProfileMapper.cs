/*
 * Builds a Profile from a cloud profile job. It copies the eleven restriction flags one to one and
 * converts the twelve numeric settings from the Appearance, Start, Connections and Advanced groups
 * into the profile enums. Id and Name come from the job's profile part. The mapping does no
 * validation, so every value arrives exactly as the cloud sent it.
 */
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Profiles;
using Solvelia.SSLVPN.Profiles;
using Solvelia.SSLVPN.Profiles.Enumerations;

namespace Solvelia.SSLVPN.Worker.Mappers;
internal static class ProfileMapper
{
    public static Profile Map(ApplyProfileReceivedDTO<RestrictionsDTO> applyProfileReceiveDTO)
    {
        Restrictions restrictions = new Restrictions
        {
            ConnectionDeactivateAllowed = applyProfileReceiveDTO.Restrictions.ConnectionDeactivateAllowed,
            ConnectionDeleteAllowed = applyProfileReceiveDTO.Restrictions.ConnectionDeleteAllowed,
            ConnectionExportAllowed = applyProfileReceiveDTO.Restrictions.ConnectionExportAllowed,
            ConnectionEditAllowed = applyProfileReceiveDTO.Restrictions.ConnectionEditAllowed,
            ConnectionAddNewCertificatesAllowed = applyProfileReceiveDTO.Restrictions.ConnectionAddNewCertificatesAllowed,
            ConnectionCredentialsDeleteAllowed = applyProfileReceiveDTO.Restrictions.ConnectionCredentialsDeleteAllowed,
            ConnectionCredentialsModifyAllowed = applyProfileReceiveDTO.Restrictions.ConnectionCredentialsModifyAllowed,
            ConnectionsCreateSSLVPNAllowed = applyProfileReceiveDTO.Restrictions.ConnectionsCreateSSLVPNAllowed,
            ConnectionsCreateWireGuardAllowed = applyProfileReceiveDTO.Restrictions.ConnectionsCreateWireGuardAllowed,
            ConnectionsImportSSLVPNAllowed = applyProfileReceiveDTO.Restrictions.ConnectionsImportSSLVPNAllowed,
            ConnectionsImportWireGuardAllowed = applyProfileReceiveDTO.Restrictions.ConnectionsImportWireGuardAllowed
        };

        // These are plain numeric casts to enums, so an out-of-range number becomes an enum value
        // with no named member instead of failing. Several names differ between the two sides:
        // Darkmode feeds DisplayMode, HideMigrationAssistant feeds Migration, and StartOnWindows
        // feeds Startup.
        ProfileSettings profileSettings = new ProfileSettings
        {
            Language = (LanguageType)applyProfileReceiveDTO.Settings.Appearance.Language,
            DisplayMode = (DisplayType)applyProfileReceiveDTO.Settings.Appearance.Darkmode,
            Migration = (SettingsType)applyProfileReceiveDTO.Settings.Start.HideMigrationAssistant,
            Startup = (SettingsType)applyProfileReceiveDTO.Settings.Start.StartOnWindows,
            BlockShutdown = (SettingsType)applyProfileReceiveDTO.Settings.Connections.BlockShutdown,
            Popup = (SettingsType)applyProfileReceiveDTO.Settings.Connections.ShowPopupWhenMinimized,
            Minimize = (SettingsType)applyProfileReceiveDTO.Settings.Connections.MinimizeAfterConnect,
            AllowMultiConnections = (SettingsType)applyProfileReceiveDTO.Settings.Connections.AllowMultipleConnections,
            MinimizedStartup = (SettingsType)applyProfileReceiveDTO.Settings.Start.StartMinimized,
            EnableAutoUpdates = (SettingsType)applyProfileReceiveDTO.Settings.Advanced.EnableAutoUpdates,
            PreventDnsLeaks = (SettingsType)applyProfileReceiveDTO.Settings.Advanced.PreventDnsLeaks,
            StartMinimalGui = (SettingsType)applyProfileReceiveDTO.Settings.Start.StartMinimalGui
        };

        // Restrictions and settings go through the constructor, while Id and Name are set by the
        // initializer afterwards.
        return new Profile(restrictions, profileSettings)
        {
            Id = applyProfileReceiveDTO.Profile.Id,
            Name = applyProfileReceiveDTO.Profile.Name
        };
    }
}
