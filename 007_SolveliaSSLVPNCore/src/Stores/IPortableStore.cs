/*
 * Declares portable-mode state: an optional app password held as a SecureString, encryption and
 * database-existence flags, the local config path and an import flag. The flags are read-only here
 * and change only through the setter methods.
 */
using System.Security;
using System.Security.Cryptography;
using Solvelia.SSLVPN.Core.Portable.DTOs;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Core.Stores;

public interface IPortableStore
{
    public SecureString? AppPassword { get; }
    
    public bool IsEncrypted { get; }
    
    public bool DbExists { get; }

    public string LocalConfigPath { get; }

    public bool ShouldImportConfigs { get; }
    
    public void Initialize();
    
    /// <summary>
    /// The password is passed by ref, so an implementation can replace or clear the caller's
    /// SecureString.
    /// </summary>
    public bool CheckAppPassword(ref SecureString passwordInput, PortableSettingsDTO appSettingsDTO);

    /// <summary>
    /// Also passed by ref, letting the store take over or reset the caller's instance.
    /// </summary>
    public void SetAppPassword(ref SecureString secureString);

    public void SetIsEncrypted(bool isEncrypted);

    public void SetDbExists(bool dbExists);
}
