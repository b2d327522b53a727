/*
 * Static methods build lookup tables and option lists for the GUI: a map from OpenVPN option names
 * to setters on OVPNConfig, fixed string choices for ciphers, hashes, languages, log filters and
 * row counts, a package-to-license map, and connection flags. Each call creates a new collection,
 * so a caller can change its copy without affecting later calls. CreateFlagConditions and
 * CreateAllFlags cover the same nine GeometryTypes values, so each FlagItem's kind has a matching
 * predicate.
 */
using System;
using System.Collections.Generic;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Entities;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Factories;

/// <summary>
/// Holds no state; every member is static, so nothing is shared between calls.
/// </summary>
internal sealed class CollectionFactory
{
    /// <summary>
    /// Each key maps to a setter that writes one OVPNConfig property, so a parser can dispatch on
    /// the option name without a switch. The dictionary uses the default string comparer, which is
    /// case-sensitive, so "dev" would not find the "Dev" entry.
    /// </summary>
    internal static Dictionary<string, Action<OVPNConfig, string>> CreateSslVpnConfigMap()
    {
        // String-valued options are stored unchanged, while numeric ones such as TunMtu go through
        // TryParseToInt. Adding a key that is already present would make this initializer throw
        // ArgumentException on every call.
        return new Dictionary<string, Action<OVPNConfig, string>>
        {
            { "Dev", (config, value) => config.Dev = value },
            { "DevType", (config, value) => config.DevType = value },
            { "TunMtu",         (config, value) => config.TunMtu = value.TryParseToInt() },
            { "LinkMtu",           (config, value) => config.LinkMtu = value.TryParseToInt() },
            { "Proto",      (config, value) => config.Proto = value },
            { "Auth",       (config, value) => config.Auth = value },
            { "Cipher",        (config, value) => config.Cipher = value },
            { "KeyMethod",      (config, value) => config.KeyMethod = value.TryParseToInt() },
            { "Verb",           (config, value) => config.Verb = value.TryParseToInt() },
            { "Ping",          (config, value) => config.Ping = value.TryParseToInt() },
            { "PingRestart",          (config, value) => config.PingRestart = value.TryParseToInt() },
            { "ConnectRetry",          (config, value) => config.ConnectRetry = value.TryParseToInt() },
            { "RedirectGateway",   (config, value) => config.RedirectGateway = value },
            { "RemoteCertTls",   (config, value) => config.RemoteCertTls = value }
        };
    }

    /// <summary>
    /// Ten cipher names, with the CBC modes first, then the GCM modes, then the older ciphers,
    /// returned as a mutable IList in this order.
    /// </summary>
    internal static IList<string> CreateEncryptionList()
    {
        return new List<string>
        {
            "AES-128-CBC",
            "AES-192-CBC",
            "AES-256-CBC",
            "AES-128-GCM",
            "AES-192-GCM",
            "AES-256-GCM",
            "BF-CBC",
            "CAST5-CBC",
            "DES-EDE-CBC",
            "DES-EDE3-CBC"
        };
    }

    /// <summary>
    /// The strings are returned exactly as written, including the lowercase "whirlpool", so any
    /// exact comparison against them sees that casing.
    /// </summary>
    internal static IList<string> CreateHashList()
    {
        return new List<string>
        {
            "SHA1",
            "SHA224",
            "SHA256",
            "SHA384",
            "SHA512",
            "whirlpool"
        };
    }

    /// <summary>
    /// The result is typed as IEnumerable&lt;string&gt;, so callers can only enumerate it, although
    /// the object behind it is a List&lt;string&gt;.
    /// </summary>
    internal static IEnumerable<string> CratePropertyNameToIgnore()
    {
        return new List<string>
        {
            "CommentedLines",
            "UnsupportedOptions",
            "ImportType"

        };
    }

    /// <summary>
    /// Like the ignore list, this returns three names typed as IEnumerable&lt;string&gt;, in the
    /// order Ca, Key, Cert.
    /// </summary>
    internal static IEnumerable<string> CraetePropertyCertificateNames()
    {
        return new List<string>
        {
            "Ca",
            "Key",
            "Cert"
        };
    }

    /// <summary>
    /// The entries are looked up through ApplicationResourceExtension.GetString at each call, so
    /// the text depends on the resources loaded at that moment, and not on the fixed keys.
    /// </summary>
    internal static IList<string> CreateLanguageList()
    {
        return new List<string>
        {
            ApplicationResourceExtension.GetString("Deutsch"),
            ApplicationResourceExtension.GetString("English"),
            ApplicationResourceExtension.GetString("System")
        };
    }

    /// <summary>
    /// Two display strings, in the order All then ErrorWarning, produced by GetLogLevelString from
    /// LogPageLevelEnum.
    /// </summary>
    internal static IList<string> CreateLogLevelList()
    {
        return new List<string>
        {
            LogPageLevelEnum.All.GetLogLevelString(),
            LogPageLevelEnum.ErrorWarning.GetLogLevelString()
        };
    }

    /// <summary>
    /// Four tag strings, with All first, followed by Client, Connection and Service.
    /// </summary>
    internal static IList<string> CreateLogTagList()
    {
        return new List<string>
        {
            LogTag.All.GetLogTagString(),
            LogTag.Client.GetLogTagString(),
            LogTag.Connection.GetLogTagString(),
            LogTag.Service.GetLogTagString()
        };
    }

    /// <summary>
    /// Matches CreateLogTagList except that LogTag.Service is left out, so this list has three
    /// entries instead of four.
    /// </summary>
    internal static IList<string> CreatePortableLogTagList()
    {
        return new List<string>
        {
            LogTag.All.GetLogTagString(),
            LogTag.Client.GetLogTagString(),
            LogTag.Connection.GetLogTagString()
        };
    }

    /// <summary>
    /// The counts are strings, not numbers, in ascending order from 15 to 1000.
    /// </summary>
    internal static IList<string> CreateLogRowCountList()
    {
        return new List<string>
        {
            "15",
            "50",
            "100",
            "500",
            "1000"
        };
    }

    /// <summary>
    /// Maps each PackageTypes value to a LicenseTypes value. Several packages share one license,
    /// for example the five MS_EXTENSIONS entries and SYSTEM_SECURITY_CRYPTOGRAPHY_PROTECTDATA. A
    /// PackageTypes value that is not listed here has no key, so an indexer lookup for it would
    /// throw KeyNotFoundException.
    /// </summary>
    internal static Dictionary<PackageTypes, LicenseTypes> CreatePackageLicenseMap()
    {

        return new Dictionary<PackageTypes, LicenseTypes>
        {
            { PackageTypes.MS_EXTENSIONS_HOSTING, LicenseTypes.MIT_E_F_G_I_J_M_N_BB },
            { PackageTypes.MS_EXTENSIONS_HOSTING_ABSTRACTION, LicenseTypes.MIT_E_F_G_I_J_M_N_BB },
            { PackageTypes.MS_EXTENSIONS_HOSTING_WINDOWS_SERVICE, LicenseTypes.MIT_E_F_G_I_J_M_N_BB },
            { PackageTypes.MS_EXTENSIONS_DI, LicenseTypes.MIT_E_F_G_I_J_M_N_BB },
            { PackageTypes.MS_EXTENSIONS_HTTP, LicenseTypes.MIT_E_F_G_I_J_M_N_BB },
            { PackageTypes.MS_ENTITY_FRAMEWORK_CORE, LicenseTypes.MIT_O_DD },
            { PackageTypes.MS_NET_TEST_SDK, LicenseTypes.MIT_R },
            { PackageTypes.NEWTONSOFT_JSON, LicenseTypes.MIT_K },
            { PackageTypes.SYSTEM_SECURITY_CRYPTOGRAPHY_PROTECTDATA, LicenseTypes.MIT_E_F_G_I_J_M_N_BB},
            { PackageTypes.WIX_TOOLS, LicenseTypes.MS_RECIPROCAL},
            { PackageTypes.WIREGUARD_NT_DLL, LicenseTypes.WIREGUARD_PREBUILD_BINARIES },
            { PackageTypes.M_DESIGN_ICONS, LicenseTypes.APACHE_2},
            { PackageTypes.LIVE_CHARTS, LicenseTypes.MIT_H},
            { PackageTypes.NSEC, LicenseTypes.MIT_CC_ISC },
            { PackageTypes.NET_RUNTIME, LicenseTypes.MIT_O_DD},
            { PackageTypes.OPENSSL, LicenseTypes.APACHE_2},
            { PackageTypes.WIREGUARD, LicenseTypes.MIT_B},
            { PackageTypes.MS_EXTENSIONS_CONFIGURATION_INI, LicenseTypes.MIT_E_F_G_I_J_M_N_BB},
            { PackageTypes.MS_EXTENSIONS_LOGGING_ABSTRACTIONS, LicenseTypes.MIT_E_F_G_I_J_M_N_BB},
            { PackageTypes.IL_MERGE, LicenseTypes.IL_MERGE }
        };
    }

    /// <summary>
    /// Each predicate decides whether a connection shows a given flag. The SslVpn, Wireguard and
    /// System flags all require IsCloudControlled to be false, while Asc requires it to be true.
    /// For example, a cloud-controlled Ovpn connection matches Asc but not SslVpn.
    /// </summary>
    public static Dictionary<GeometryTypes, Func<ConnectionObject, bool>> CreateFlagConditions()
    {
        // The predicates are independent, so more than one can be true at once. For example, a
        // connection with ImportType Ovpn that is not cloud-controlled and has IsSystemConnection
        // set matches both SslVpn and System. Credentials needs both HasUserName and HasUserPass.
        // InputNumeric reads HasPin on the ConnectionObject itself instead of on its Connection.
        return new Dictionary<GeometryTypes, Func<ConnectionObject, bool>>
        {
            { GeometryTypes.AscGeometry, connection => connection.Connection.IsCloudControlled },
            { GeometryTypes.SslVpnGeometry, connection => connection.Connection.ImportType == ImportTypeEnum.Ovpn && !connection.Connection.IsCloudControlled },
            { GeometryTypes.WireguardGeometry, connection => connection.Connection.ImportType == ImportTypeEnum.Wireguard && !connection.Connection.IsCloudControlled },
            { GeometryTypes.SystemGeometry, connection => connection.Connection.IsSystemConnection && !connection.Connection.IsCloudControlled },
            { GeometryTypes.AutoConnectGeometry, connection => connection.Connection.AutoReconnect },
            { GeometryTypes.ConnectOnStartupGeometry, connection => connection.Connection.ConnectOnStartup },
            { GeometryTypes.CredetialsGeometry, connection => connection.Connection.HasUserName && connection.Connection.HasUserPass },
            { GeometryTypes.PreLogonGeometry, connection => connection.Connection.PreLogon },
            { GeometryTypes.InputNumericGeometry, connection => connection.HasPin }
        };
    }


    /// <summary>
    /// Returns nine FlagItems in display order, which differs from the key order in
    /// CreateFlagConditions: here InputNumeric comes fifth.
    /// </summary>
    public static List<FlagItem> CreateAllFlags()
    {
        // Each geometry resource key is the GeometryTypes member name, but the tooltip keys do not
        // always follow that pattern; for example, InputNumericGeometry uses FlagPinToolTip and
        // CredetialsGeometry uses FlagCredentialsToolTip.
        return [
            new FlagItem(GeometryTypes.AscGeometry, ApplicationResourceExtension.GetGeometry("AscGeometry"), ApplicationResourceExtension.GetString("FlagAscToolTip"), true, 32d),
            new FlagItem(GeometryTypes.SslVpnGeometry, ApplicationResourceExtension.GetGeometry("SslVpnGeometry"), ApplicationResourceExtension.GetString("FlagSslVpnToolTip"), true, 18d),
            new FlagItem(GeometryTypes.WireguardGeometry, ApplicationResourceExtension.GetGeometry("WireguardGeometry"), ApplicationResourceExtension.GetString("FlagWireguardToolTip"), true, 20d),
            new FlagItem(GeometryTypes.SystemGeometry, ApplicationResourceExtension.GetGeometry("SystemGeometry"), ApplicationResourceExtension.GetString("FlagSystemToolTip"), true, 21d),
            new FlagItem(GeometryTypes.InputNumericGeometry, ApplicationResourceExtension.GetGeometry("InputNumericGeometry"), ApplicationResourceExtension.GetString("FlagPinToolTip"), true, 24d),
            new FlagItem(GeometryTypes.AutoConnectGeometry, ApplicationResourceExtension.GetGeometry("AutoConnectGeometry"), ApplicationResourceExtension.GetString("FlagAutoConnectToolTip"), true, 18d),
            new FlagItem(GeometryTypes.ConnectOnStartupGeometry, ApplicationResourceExtension.GetGeometry("ConnectOnStartupGeometry"), ApplicationResourceExtension.GetString("FlagConnectOnStartupToolTip"), true, 18d),
            new FlagItem(GeometryTypes.CredetialsGeometry, ApplicationResourceExtension.GetGeometry("CredetialsGeometry"), ApplicationResourceExtension.GetString("FlagCredentialsToolTip"), true, 16d),
            new FlagItem(GeometryTypes.PreLogonGeometry, ApplicationResourceExtension.GetGeometry("PreLogonGeometry"), ApplicationResourceExtension.GetString("FlagPreLogonToolTip"), true, 22d)
        ];
    }
}
