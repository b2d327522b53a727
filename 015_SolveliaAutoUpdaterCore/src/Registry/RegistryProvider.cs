/*
 * Reads installation details from the 64-bit HKLM view under SOFTWARE\<RegistryAppKey>, places
 * them in UpdaterStore, and writes update data back encrypted. The key name comes from
 * ConfigurationStore, so configuration has to be loaded first. DownloadService and FileService
 * treat a missing InstalledAppContext as a failure, so Initialize must run before them.
 * WriteUpdateData encrypts the JSON with DPAPI for the current Windows user and stores the base64
 * text in the LastUpdate value of the Update subkey.
 */
using Microsoft.Win32;
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Stores;
using System.Runtime.Versioning;

namespace Solvelia.AutoUpdater.Core.Registry
{
    [SupportedOSPlatform("Windows")]
    internal class RegistryProvider : IRegistryProvider
    {
        private const string APPGUID_KEY = "AppGuid";
        private const string CURRENT_INSTALLER_CHECKSUM_KEY = "CurrentInstallerChecksum";
        private const string UPDATE_KEY = "Update";
        private const string UPDATE_KEY_VALUE = "LastUpdate";

        private readonly ConfigurationStore _configurationStore;
        private readonly UpdaterStore _updateDataStore;

        private UpdateConfigurations UpdateConfigurations => _configurationStore.UpdateConfigurations;

        private string RegistryAppKey => UpdateConfigurations.RegistryAppKey;

        public RegistryProvider(ConfigurationStore configurationStore, UpdaterStore updateDataStore)
        {
            _configurationStore = configurationStore;
            _updateDataStore = updateDataStore;
        }

        /// <summary>
        /// Opens the app registry key for the application.
        /// </summary>
        /// <returns>The opened registry key.</returns>
        private RegistryKey? OpenAppKey()
        {
            // Opened writable. Without write rights to HKLM, OpenSubKey throws, and every caller
            // catches it. A missing key gives null.
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                .OpenSubKey($@"SOFTWARE\{RegistryAppKey}", true);
        }

        /// <summary>
        /// Opens the update key for the application.
        /// </summary>
        /// <returns>The opened registry key.</returns>
        private RegistryKey? OpenUpdateKey()
        {
            return OpenAppKey()?.OpenSubKey(UPDATE_KEY, true);
        }

        /// <summary>
        /// Gets the value of the App GUID. If the key doesn't exist, it generates a new GUID.
        /// </summary>
        /// <returns>The App GUID.</returns>
        private string GetAppGuid()
        {
            try
            {
                // A missing app key becomes an exception, so the catch returns an empty string.
                using var key = OpenAppKey() ?? throw new KeyNotFoundException();

                var guid = key.GetValue(APPGUID_KEY) as string;

                // A missing value or a non-string value both lead to a new random GUID on each
                // call.
                guid ??= Guid.NewGuid().ToString();

                return guid;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the current installer checksum value.
        /// </summary>
        /// <returns>The current installer checksum value.</returns>
        private string GetCurrentInstallerChecksum()
        {
            try
            {
                using var key = OpenAppKey() ?? throw new KeyNotFoundException();

                // A missing key, a missing value and a non-string value all give an empty string,
                // which DownloadService treats as an unusable context.
                return key.GetValue(CURRENT_INSTALLER_CHECKSUM_KEY) as string ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private string GetLicenseId() => string.Empty;

        public void Initialize()
        {
            // The version comes from ConfigurationStore, not the registry, and a null becomes an
            // empty string.
            var installedAppContext = new InstalledAppContext(GetAppGuid(), GetCurrentInstallerChecksum(),
                _configurationStore.InstalledVersion ?? string.Empty, GetLicenseId());

            _updateDataStore.SetInstalledAppContext(installedAppContext);
        }

        public void WriteUpdateData(string jsonString, Action<Exception>? exceptionCallback)
        {
            try
            {
                // The Update subkey is opened, not created. Any failure here, encryption included,
                // goes to the callback, or is dropped when the callback is null.
                using var updateKey = OpenUpdateKey() ?? throw new KeyNotFoundException();

                var cipherText = jsonString.Protect();
                updateKey.SetValue(UPDATE_KEY_VALUE, cipherText);
            }
            catch (Exception ex)
            {
                exceptionCallback?.Invoke(ex);
            }
        }
    }
}
