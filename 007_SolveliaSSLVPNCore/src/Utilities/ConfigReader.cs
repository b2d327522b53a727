namespace Solvelia.SSLVPN.Core.Utilities;

/// <summary>
/// Finds the config files to import and names the imported connections.
/// </summary>
public static class ConfigReader
{
    /// <summary>
    /// OpenVPN and WireGuard config files.
    /// </summary>
    private static readonly string[] ConfigExtensions = [".ovpn", ".conf"];

    /// <summary>
    /// Puts the config files found directly in the directory, ordered by path, into configs.
    /// Throws when the directory does not exist.
    /// </summary>
    public static void GetConfigFilesFromDirectory(string directory, ref List<string> configs)
    {
        configs = Directory.GetFiles(directory)
                           .Where(file => ConfigExtensions.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase))
                           .Order(StringComparer.Ordinal)
                           .ToList();
    }

    /// <summary>
    /// Returns the name itself when no existing connection has it, else the name with the first
    /// free number, e.g. "office (1)". The set's comparer decides what counts as the same name.
    /// </summary>
    public static string GetUniqueConnectionName(string name, HashSet<string> existingNames)
    {
        string uniqueName = name;

        for (int i = 1; existingNames.Contains(uniqueName); i++)
        {
            uniqueName = $"{name} ({i})";
        }

        return uniqueName;
    }
}
