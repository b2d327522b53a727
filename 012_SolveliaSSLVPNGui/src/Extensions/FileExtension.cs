using System.Reflection;

namespace Solvelia.SSLVPN.Gui.Extensions;

/// <summary>
/// Facts about the program's own files.
/// </summary>
public static class FileExtension
{
    /// <summary>
    /// Major, minor and build of the started program, such as "4.2.17"; empty when it cannot be
    /// read.
    /// </summary>
    public static string GetProductVerion()
    {
        var version = Assembly.GetEntryAssembly()?.GetName().Version;
        return version is null ? string.Empty : $"{version.Major}.{version.Minor}.{version.Build}";
    }
}
