/*
 * Holds the state of a portable setup: the path of a data\config folder under the working
 * directory when it exists, a copy of the app password, and two flags that callers set. Initialize
 * must run before LocalConfigPath or ShouldImportConfigs reflect the folder. CheckAppPassword
 * decrypts the stored password using the typed one, hashes both and compares them.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using Solvelia.SSLVPN.Core.Portable.DTOs;
using Solvelia.SSLVPN.Core.Portable.Extensions;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Core.Stores;
internal class PortableStore : IPortableStore
{
    /// <summary>
    /// Resolved against Environment.CurrentDirectory, not the executable's folder, using a
    /// backslash separator.
    /// </summary>
    private const string CONFIG_PATH_NAME = @"data\config";
    private SecureString _appPassword = new();
    private string _localConfigPath = string.Empty;

    private bool _isEncrypted;
    private bool _dbExists;

    public string LocalConfigPath => _localConfigPath;
    public bool ShouldImportConfigs => _localConfigPath.Length > 0;
    public SecureString AppPassword => _appPassword;
    public bool IsEncrypted => _isEncrypted;
    public bool DbExists => _dbExists;

    /// <summary>
    /// The path stays empty when the folder is missing or any exception occurs, which keeps
    /// ShouldImportConfigs false.
    /// </summary>
    public void Initialize()
    {
        try
        {
            string localConfigPath = Path.Combine(Environment.CurrentDirectory, CONFIG_PATH_NAME);
            if (Directory.Exists(localConfigPath))
            {
                _localConfigPath = localConfigPath;
            }
        }
        catch (Exception)
        {
            _localConfigPath = string.Empty;
        }
    }

    /// <summary>
    /// Exceptions from decryption or hashing propagate after the finally block wipes both hashes
    /// and disposes the decrypted copy; passwordInput itself is not cleared here.
    /// </summary>
    public bool CheckAppPassword(ref SecureString passwordInput, PortableSettingsDTO appSettingsDTO)
    {
        byte[] appSettingsHash = null!;
        byte[] inputHash = null!;
        SecureString appPassword = null!;
        try
        {
            appPassword = appSettingsDTO.AppPassword.DecryptToSecureString(ref passwordInput);
            appSettingsHash = AesCryptoExtension.GenerateHash(ref appPassword);
            inputHash = AesCryptoExtension.GenerateHash(ref passwordInput);
            // SequenceEqual is true only when both hashes have the same length and every byte
            // matches.
            return appSettingsHash.SequenceEqual(inputHash);
        }
        finally
        {
            DataWiper.ClearNullableByteArray(ref inputHash);
            DataWiper.ClearNullableByteArray(ref appSettingsHash);
            appPassword?.Clear();
            appPassword?.Dispose();
        }
    }

    public void SetAppPassword(ref SecureString secureString)
    {
        // Stores a copy, so the caller may clear or dispose its own SecureString afterwards.
        _appPassword = secureString.Copy();
    }

    public void SetIsEncrypted(bool isEncrypted)
    {
        _isEncrypted = isEncrypted;
    }

    public void SetDbExists(bool dbExists)
    {
        _dbExists = dbExists;
    }
}
