using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Logging.DTOs;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Logging.Stores;

/// <summary>
/// In-memory set of loaded entries, kept separately from the database.
/// </summary>
public interface ILogsStore
{

    /// <summary>
    /// A collection of all loaded log data.
    /// </summary>
    public ObservableCollection<LogDTO> LogCollection { get; }

    /// <summary>
    /// Returns a List, while GetLogCollection returns an IEnumerable.
    /// </summary>
    public List<LogDTO> GetLogCollectionList();
    public IEnumerable<LogDTO> GetLogCollection();

    Task AddLogAsync(LogDTO dto);

    void RemoveLog(IEnumerable<LogDTO> logsToRemove);

    void RemoveLogDataAll();

    int GetLogCount();

    Task UpdateList(IEnumerable<LogDTO> logUpdateListData);

    /// <summary>
    /// maxRows is a plain count. For example, (int)LogMaxRowEnum.HUNDRED passes 100. The level
    /// keeps all entries or only warnings and errors.
    /// </summary>
    void FilterCollection(Enumerations.LogTag tag, int maxRows, LogPageLevelEnum level = LogPageLevelEnum.All);

    public void SortCollectionByDate();
}
