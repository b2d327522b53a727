using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Logging.DTOs;

namespace Solvelia.SSLVPN.Core;

/// <summary>
/// Writes connections and logs to files the user picks.
/// </summary>
public interface IExportData
{
    public Task<bool> ExportConnectionAsync(ConnectionSafeDTO connectionSafeDTO);
    public Task<bool> MultiExportConnectionAsync(List<ConnectionSafeDTO> connectionSafeDTOs, bool seperatedFiles);
    public string ExportLog(string path, IEnumerable<LogDTO> logDataList);
}
