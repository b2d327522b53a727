/*
 * Holds the log page's filter choices (level, tag and maximum row count) and the export path. Each
 * setter turns a display string from the UI into an enum value and raises that selection's change
 * event. The tag and level setters ignore text they do not recognize, while the row setter falls
 * back to fifty.
 */
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Logging.Enumerations;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Gui.States;
internal class LogPageState : StateBase
{
    private LogPageLevelEnum _selectedLogLevel;

    private LogTag _selectedLogTag;

    /// <summary>
    /// Fifty rows is also the fallback SetMaxLogRows uses for unrecognized text.
    /// </summary>
    private LogMaxRowEnum _selectedRows = LogMaxRowEnum.FIFTY;

    #region RaisePropertyChanged
    public LogPageLevelEnum SelectedLogLevel => _selectedLogLevel;

    public LogTag SelectedLogTag => _selectedLogTag;

    public LogMaxRowEnum SelectedMaxRows => _selectedRows;
    #endregion

    #region Properties
    public string ExportPath { get; set; } = string.Empty;

    #endregion

    #region Methods

    public ValueTask SetLogTagAsync(string selectedLogTag)
    {
        // The table is rebuilt on each call from the strings ApplicationResourceExtension returns
        // at that moment; if two tags shared a display string, the collection initializer would
        // throw ArgumentException.
        if (new Dictionary<string, LogTag>
        {
                { ApplicationResourceExtension.GetLogTagString(LogTag.Connection), LogTag.Connection },
                { ApplicationResourceExtension.GetLogTagString(LogTag.Client), LogTag.Client },
                { ApplicationResourceExtension.GetLogTagString(LogTag.Service), LogTag.Service },
                { ApplicationResourceExtension.GetLogTagString(LogTag.All), LogTag.All }

        }.TryGetValue(selectedLogTag, out LogTag logTag))
        {
            _selectedLogTag = logTag;
            SelectedLogTagChanged?.Invoke();
        }

        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Same lookup as SetLogTagAsync, by the levels' display strings; unknown text changes nothing.
    /// </summary>
    public void SetLogLevel(string selectedLogLevel)
    {
        // Scans every level without stopping at a match, so if two levels shared a display string
        // the last one would win and the event would fire once per match.
        foreach (LogPageLevelEnum logLevel in Enum.GetValues<LogPageLevelEnum>())
        {
            if (logLevel.GetLogLevelString() == selectedLogLevel)
            {
                _selectedLogLevel = logLevel;
                SelectedLogLevelChanged?.Invoke();
            }
        }
    }

    public ValueTask SetMaxLogRows(string selecetedMaxLogRows)
    {
        // Any text outside the five listed values, null included, selects FIFTY; the event fires
        // even when the value has not changed.
        LogMaxRowEnum logMaxRows = selecetedMaxLogRows switch
        {
            "15" => LogMaxRowEnum.FIFTEEN,
            "50" => LogMaxRowEnum.FIFTY,
            "100" => LogMaxRowEnum.HUNDRED,
            "500" => LogMaxRowEnum.FIVEHUNDRED,
            "1000" => LogMaxRowEnum.THOUSAND,
            _ => LogMaxRowEnum.FIFTY,
        };

        _selectedRows = logMaxRows;
        SelectedMaxRowsChanged?.Invoke();

        return ValueTask.CompletedTask;
    }

    #endregion

    #region Events
    public event Action SelectedMaxRowsChanged;

    #endregion

    #region Events
    public event Action SelectedLogTagChanged;

    public event Action SelectedLogLevelChanged;
    #endregion

}
