using System.Diagnostics.CodeAnalysis;

namespace Solvelia.SSLVPN.DataTransfere.Enumerations;

/// <summary>
/// Enumeration representing different data types.
/// </summary>
public enum DataTypes
{
    /// <summary>
    /// Indicates raw data type.
    /// </summary>
    RawData,
    /// <summary>
    /// Indicates JSON data type.
    /// </summary>
    JsonData
}
