/*
 * Registers the "spvpnclient" URL scheme under HKEY_CLASSES_ROOT so links with that scheme launch
 * the bridge executable. The constructor opens or creates the scheme key and fixes the executable
 * path; InitLinkPermission then creates the DefaultIcon and Shell\open\command subkeys, writes the
 * values and closes every key. Each step returns false on failure and logs a warning, and the
 * steps are chained with && so the first failure stops the rest. Writing to this hive normally
 * needs administrator rights.
 */
using Solvelia.SSLVPN.EnrollmentBridge.Core;
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace Solvelia.SSLVPN.EnrollmentBridge.Client.Install;

[SupportedOSPlatform("Windows")]
internal class RegistryWriter
{
    private readonly RegistryHive _hiveClasseesRoot;
    private readonly RegistryView _view;

    private readonly RegistryKey _baseKey;

    private RegistryKey? _iconKey;
    private RegistryKey? _shellKey;
    private RegistryKey? _shellOpenKey;
    private RegistryKey? _shellCommandKey;

    private readonly string _path;

    public RegistryWriter()
    {
        _hiveClasseesRoot = RegistryHive.ClassesRoot;
        _view = RegistryView.Default;
        // Runs outside any try block, so a failure to open or create the key is thrown from the
        // constructor rather than logged.
        _baseKey = RegistryKey.OpenBaseKey(_hiveClasseesRoot, _view).CreateSubKey("spvpnclient");
        _path = InitPath();
    }

    private static string GetClientPath()
    {
        try
        {
            var commonProgramFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            var parentPath = Directory.GetParent(commonProgramFilesPath) ?? null;
            // The client path is built beside the parent of Common Files, e.g. "C:\Program
            // Files\Common Files" gives "C:\Program Files\Solvelia VPN Client\Solvelia VPN
            // Client.exe".
            return parentPath is null ? string.Empty : Path.Combine(parentPath.FullName, "Solvelia VPN Client\\Solvelia VPN Client.exe");
        }
        catch (Exception ex)
        {
            ConsoleLogger.LogWarning("Couldn't recieve Path to activate url protocol (link enrollment)");
            return string.Empty;
        }
    }

    /// <summary>
    /// Builds the path from the process's base directory and friendly name, then swaps "Worker" for
    /// "Client", e.g. base "C:\App\" and name "Bridge.Worker" give "C:\App\Bridge.Client.exe".
    /// Replace affects every occurrence in the full path, directories included, and any exception
    /// yields an empty string.
    /// </summary>
    public static string GetBridgePath()
    {
        try
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var friendlyName = AppDomain.CurrentDomain.FriendlyName;

            return (Path.Combine(baseDir, friendlyName) + ".exe").Replace("Worker", "Client");
        }
        catch (Exception ex)
        {
            ConsoleLogger.LogWarning("Couldn't recieve path to activate url protocol");
            return string.Empty;
        }
    }

    private static string InitPath()
    {
        return GetBridgePath();
    }

    /// <summary>
    /// DefaultIcon is created before the shell chain; a false from InitShellKeys is passed straight
    /// back up.
    /// </summary>
    private bool InitializeKeys()
    {
        try
        {
            _iconKey = _baseKey.CreateSubKey("DefaultIcon");

            if (!InitShellKeys())
            {
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            ConsoleLogger.LogWarning("Couldn't initialize keys");
            return false;
        }
    }

    private bool InitShellKeys()
    {
        try
        {
            // Each level is created under the previous one, forming Shell\open\command; a null key
            // stops the chain so no child is created under it.
            _shellKey = _baseKey.CreateSubKey("Shell");
            if (_shellKey is null)
            {
                return false;
            }

            _shellOpenKey = _shellKey.CreateSubKey("open");
            if (_shellOpenKey is null)
            {
                return false;
            }

            _shellCommandKey = _shellOpenKey.CreateSubKey("command");

            return true;
        }
        catch (Exception ex)
        {
            ConsoleLogger.LogWarning("Couldn't initialize shell keys");
            return false;
        }
    }

    private bool WriteBaseValues()
    {
        try
        {
            // The default value is the scheme's display text, and the empty "URL Protocol" value
            // is what marks the key as a URL scheme for Windows.
            _baseKey.SetValue(string.Empty, "URL: Solvelia Enrollment Bridge");
            _baseKey.SetValue("URL Protocol", string.Empty);

            return true;
        }
        catch (Exception ex)
        {
            ConsoleLogger.LogWarning("Couldn't write base values for url protocol");
            return false;
        }
    }

    private bool WriteIconValue()
    {
        try
        {
            if (_iconKey is null && _path != string.Empty)
            {
                return false;
            }

            // With path "C:\App\Bridge.Client.exe" this writes "\"C:\App\Bridge.Client.exe,1\"",
            // selecting icon index 1 of the executable.
            var iconValue = "\"" + _path + ",1\"";
            _iconKey?.SetValue(string.Empty, iconValue);

            return true;
        }
        catch (Exception ex)
        {
            ConsoleLogger.LogWarning("Couldn't write icon values for url protocol");
            return false;
        }
    }

    private bool WriteShellValue()
    {
        try
        {
            if (_shellCommandKey is null && _path != string.Empty)
            {
                return false;
            }

            // Produces "\"C:\App\Bridge.Client.exe\" \"%1\""; Windows replaces %1 with the
            // launched link, and the quotes keep paths and links containing spaces as single
            // arguments.
            var shellValue = "\"" + _path + "\" \"%1\"";
            _shellCommandKey?.SetValue(string.Empty, shellValue);

            return true;
        }
        catch (Exception ex)
        {
            ConsoleLogger.LogWarning("Couldn't write shell values for url protocol");
            return false;
        }
    }
    
    private bool WriteRegistryValues()
    {
        try
        {
            // Base values come first, then the command, then the icon; short-circuiting means a
            // failed step skips the later writes.
            return WriteBaseValues() && WriteShellValue() && WriteIconValue();
        }
        catch (Exception ex)
        {
            ConsoleLogger.LogWarning("Couldn't activate url protocol");
            return false;
        }
    }

    /// <summary>
    /// Children are closed before parents, and null-conditionals cover keys never created when
    /// initialization stopped early.
    /// </summary>
    private void CloseRegistryKeys()
    {
        _shellCommandKey?.Close();
        _shellOpenKey?.Close();
        _shellKey?.Close();
        _iconKey?.Close();
        _baseKey?.Close();
    }

    public bool InitLinkPermission()
    {
        try
        {
            return InitializeKeys() && WriteRegistryValues();
        }
        catch (Exception ex)
        {
            ConsoleLogger.LogWarning("Couldn't activate url protocol");
            return false;
        }
        finally
        {
            // Runs on success, failure and exception alike, closing _baseKey from the constructor
            // as well.
            CloseRegistryKeys();
        }
    }
}
