/*
 * Backs the log page. It offers the level, tag and row-count choices taken from a collection
 * wrapper. It reads and writes the current selections through a shared LogPageState, and it builds
 * the copy and export commands from a command wrapper. The state holds the real values: getters
 * turn its enum values into display strings, and setters pass strings back into it. Errors from
 * commands and from the async setters are stored on the state and then shown by navigating to the
 * error modal. The page re-exposes that modal's view model whenever the state raises
 * CurrentModalChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.LogPageContextWrappers;

namespace Solvelia.SSLVPN.Gui.Pages.Logging;

internal class LogsPageVm : VmBase
{
    private readonly LogPageState _logPageState;
    private readonly VmBase _logsScrollViewerControlVm;
    private readonly INavigator _openErrorModal;

    private readonly IList<string> _logLevelList;
    private readonly IList<string> _logTagList;
    private readonly IList<string> _logMaxRowList;

    public IList<string> LogLevel => _logLevelList;
    public string SelectedLogLevel
    {
        // The state stores an enum, so the getter turns it into the string shown in the list. The
        // setter passes the raw string back, then raises the change so the selector re-reads the
        // value from the state.
        get => _logPageState.SelectedLogLevel.GetLogLevelString();
        set
        {
            _logPageState.SetLogLevel(value);
            OnPropertyChanged();
        }
    }

    public IList<string> LogTag => _logTagList;
    public string SelectedLogTag
    {
        get => _logPageState.SelectedLogTag.GetLogTagString();
        set => SetLogTag(value);
    }

    public IList<string> LogRowCount => _logMaxRowList;
    public string SelectedLogRowCount
    {
        // Casts the enum to int and shows its number rather than its name, so the selection only
        // matches an item in LogRowCount that holds that number as text.
        get => ((int)_logPageState.SelectedMaxRows).ToString();
        set => SetMaxRows(value);
    }

    public VmBase? CurrentModalVm => _logPageState.CurrentModal;

    /// <summary>
    /// Derived from CurrentModal, so it has no event of its own and is raised together with
    /// CurrentModalVm in OnCurrentModalChanged.
    /// </summary>
    public bool IsModalOpen => _logPageState.CurrentModal != null;

    /// <summary>
    /// Gets the Vm for the logs scroll viewer control
    /// </summary>
    /// <value>LogsScrollViewerControlVm</value>
    public VmBase LogsScrollViewerControlVm => _logsScrollViewerControlVm;

    #region Commands

    /// <summary>
    /// Command for the copy all content button
    /// </summary>
    /// <value>CopyAllLogsCommand</value>
    public ICommand CopyAllLogCommand { get; }

    /// <summary>
    /// Command for the copy current content button
    /// </summary>
    /// <value>CopyCurrentLogsCommand</value>
    public ICommand CopyCurrentLogCommand { get; }

    /// <summary>
    /// Command for the export log files
    /// </summary>
    /// <value>ExportLogFilesCommand</value>
    public ICommand ExportLogCommand { get; }

    #endregion Commands

    public LogsPageVm(LogPageState logPageState, LogsScrollViewerControlVm logsScrollViewerControlVm, LogPageCollectionContextWrapper logPageCollectionContextWrapper, LogPageCommandContextWrapper logPageCommandContextWrapper, INavigator openErrorModal)
    {
        _logPageState = logPageState;
        _logsScrollViewerControlVm = logsScrollViewerControlVm;

        _logTagList = logPageCollectionContextWrapper.LogTagList;
        _logLevelList = logPageCollectionContextWrapper.LogLevelList;
        _logMaxRowList = logPageCollectionContextWrapper.LogRowCountList;

        _openErrorModal = openErrorModal;

        // Each wrapper entry is a factory. The two copy commands get the scroll viewer view model,
        // the export command gets this page, and all three report failures through
        // ExceptionCallback.
        CopyAllLogCommand = logPageCommandContextWrapper.CopyAllLogCommand.Invoke(logsScrollViewerControlVm, ExceptionCallback);
        CopyCurrentLogCommand = logPageCommandContextWrapper.CopyCurrentLogCommand.Invoke(logsScrollViewerControlVm, ExceptionCallback);
        ExportLogCommand = logPageCommandContextWrapper.ExportLogCommand.Invoke(this, ExceptionCallback);

        RegisterEvents();
    }

    /// <summary>
    /// Declared async void so it fits the callback delegate. The error is written to the state
    /// before navigating, so the modal opens with the message already set.
    /// </summary>
    private async void ExceptionCallback(Exception ex)
    {
        await _logPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
        _openErrorModal.Navigate();
    }

    #region Events

    /// <summary>
    /// Called when the current modal of the log page changed
    /// </summary>
    private void OnCurrentModalChanged()
    {
        OnPropertyChanged(nameof(CurrentModalVm));
        OnPropertyChanged(nameof(IsModalOpen));
    }

    #endregion Events

    #region Methods

    private void RegisterEvents()
    {
        _logPageState.CurrentModalChanged += OnCurrentModalChanged;
    }

    private void UnregisterEvents()
    {
        _logPageState.CurrentModalChanged -= OnCurrentModalChanged;
    }

    /// <summary>
    /// Null or empty input, such as a cleared selection, is ignored. The change is awaited before
    /// notifying, so the binding reads the state's new value. Any exception is shown in the error
    /// modal instead of escaping this async void method.
    /// </summary>
    private async void SetLogTag(string logTag)
    {
        if (string.IsNullOrEmpty(logTag))
        {
            return;
        }
        try
        {
            await _logPageState.SetLogTagAsync(logTag);
            OnPropertyChanged(nameof(SelectedLogTag));
        }
        catch (Exception ex)
        {
            _logPageState.ErrorMessage = ex.Message;
            _openErrorModal.Navigate();
        }
    }

    private async void SetMaxRows(string maxRows)
    {
        if (string.IsNullOrEmpty(maxRows))
        {
            return;
        }
        try
        {
            await _logPageState.SetMaxLogRows(maxRows);
            OnPropertyChanged(nameof(SelectedLogRowCount));
        }
        catch (Exception ex)
        {
            _logPageState.ErrorMessage = ex.Message;
            _openErrorModal.Navigate();
        }
    }

    #endregion Methods

    #region dispose

    /// <summary>
    /// Disposes the open modal's view model and closes the modal, then unsubscribes. Removing the
    /// handler stops the injected state from keeping this instance reachable through its event.
    /// </summary>
    public override void Dispose()
    {
        CurrentModalVm?.Dispose();
        _logPageState.CloseModal();
        UnregisterEvents();

        _logsScrollViewerControlVm?.Dispose();

        base.Dispose();
    }

    #endregion dispose
}
