using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Solvelia.SSLVPN.Models;

/// <summary>
/// A connection of the old client found in its config folder, offered for migration.
/// </summary>
/// <param name="name">The connection's folder name</param>
/// <param name="folderPath">The connection's folder</param>
/// <param name="configPath">The .ovpn file to import</param>
/// <param name="migration">True once the migration of this entry has been started</param>
/// <param name="imported">True when the old client marked it as imported</param>
public class ExistingVpnConnection(string name, string folderPath, string configPath, bool migration, bool imported) : INotifyPropertyChanged
{
    private string _name = name;
    private bool _migration = migration;
    private bool _imported = imported;
    private bool _migrationEnabled;
    private bool _isSystemSelected;

    public event PropertyChangedEventHandler? PropertyChanged;

    public string Name { get => _name; set => SetField(ref _name, value); }

    public string FolderPath { get; } = folderPath;

    public string ConfigPath { get; } = configPath;

    /// <summary>
    /// True once the migration of this entry has been started.
    /// </summary>
    public bool Migration { get => _migration; set => SetField(ref _migration, value); }

    /// <summary>
    /// True while the import runs.
    /// </summary>
    public bool MigrationEnabled { get => _migrationEnabled; set => SetField(ref _migrationEnabled, value); }

    public bool Imported { get => _imported; set => SetField(ref _imported, value); }

    /// <summary>
    /// True when the connection is to be imported as a system connection.
    /// </summary>
    public bool IsSystemSelected { get => _isSystemSelected; set => SetField(ref _isSystemSelected, value); }

    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
