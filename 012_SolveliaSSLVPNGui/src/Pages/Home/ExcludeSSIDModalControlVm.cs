/*
 * Backs a modal that edits the list of excluded SSIDs for one connection, built the same way as
 * the IP exclusion modal. The constructor takes state, the error navigator and command factories
 * from the context wrappers, binds the close, apply and add commands, then loads the connection's
 * stored SSIDs into the observable list. Each item carries a remove command built with its own
 * SSID, which calls RemoveFromCollectionAsync. Changes stay in the local list, and nothing here
 * writes to the connection.
 */
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers;
using Solvelia.SSLVPN.Gui.States;
using System.Collections.ObjectModel;
using System.Windows.Input;
namespace Solvelia.SSLVPN.Gui.Pages.Home;

internal class ExcludeSSIDModalControlVm : VmBase
{
    private readonly HomePageState _homePageState;
    private readonly ConnectionObject _connectionObject;
    /// <summary>
    /// Builds one remove command per item, given this view model, that item's SSID and the error
    /// callback.
    /// </summary>
    private readonly CreateCommand<ExcludeSSIDModalControlVm, string> _createRemoveFromCollectionCommand;
    private readonly Func<string, ICommand, ExcludedSSIDItemControlVm> _createExcludedSSIDItemControl;
    private readonly Navigators.INavigator _openErrorModalNavigator;

    public string ConnectionName => _connectionObject.Connection.Name;

    public string SSIDInput
    {
        get => _ssidInput;
        set
        {
            _ssidInput = value;
            OnPropertyChanged(nameof(SSIDInput));
        }
    }

        public ObservableCollection<ExcludedSSIDItemControlVm> SSIDCollection => _ssidsCollection;
    
    public ICommand CloseCommand { get; }
    public ICommand ApplyCommand { get; }
    public ICommand AddToCollectionCommand { get; }

    private readonly ObservableCollection<ExcludedSSIDItemControlVm> _ssidsCollection = [];

    private string _ssidInput = string.Empty;

    public ExcludeSSIDModalControlVm(
        HomePageModalStateContextWrapper homePageModalStateContextWrapper,
        ConnectionObject connectionObject,
        ExcludeSsidModalCommandContextWrapper excludeSsidModalCommandContextWrapper,
        Func<string, ICommand, ExcludedSSIDItemControlVm> createExcludedSSIDItemControl)
    {
        _homePageState = homePageModalStateContextWrapper.HomePageState;
        _connectionObject = connectionObject;
        _openErrorModalNavigator = homePageModalStateContextWrapper.OpenErrorModalNavigator;
        
        _createExcludedSSIDItemControl = createExcludedSSIDItemControl;
        _createRemoveFromCollectionCommand = excludeSsidModalCommandContextWrapper.RemoveFromCollectionCommand;

        CloseCommand = excludeSsidModalCommandContextWrapper.CloseCommand();
        ApplyCommand = excludeSsidModalCommandContextWrapper.ApplyCommand(this, ExceptionCallback);
        AddToCollectionCommand = excludeSsidModalCommandContextWrapper.AddToCollectionCommand(this, ExceptionCallback);

        // Runs last, after both factories are stored, because it uses them for every SSID already
        // saved on the connection.
        Initialize();
    }

    private void Initialize()
    {
        foreach (var excludedSSID in _connectionObject.Connection.ExcludedSSIDs)
        {
            _ssidsCollection.Add(_createExcludedSSIDItemControl(excludedSSID,
                _createRemoveFromCollectionCommand(this, excludedSSID, ExceptionCallback)));
        }
    }

    /// <summary>
    /// Waits for the error to be stored in the home page state before opening the error modal, so
    /// the modal shows that error.
    /// </summary>
    private async void ExceptionCallback(Exception ex)
    {
        await _homePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ApplicationResourceExtension.GetErrorString(Solvelia.SSLVPN.Enumerations.ErrorCode.INTERNAL_ERROR, ex.Message));
        _openErrorModalNavigator.Navigate();
    }

    public ValueTask AddToCollectionAsync()
    {
        // Any non-blank trimmed text is accepted, with no format or duplicate check, so adding "
        // Home " twice gives two "Home" items.
        string parsedSsidInput = SSIDInput.Trim();
        if(string.IsNullOrEmpty(parsedSsidInput) is false)
        {
            _ssidsCollection.Add(_createExcludedSSIDItemControl(parsedSsidInput,
                _createRemoveFromCollectionCommand(this, parsedSsidInput, ExceptionCallback)));
        }

        return ValueTask.CompletedTask;
    }

    public ValueTask RemoveFromCollectionAsync(string ssid)
    {
        // The match is ordinal, so "home" does not match "Home". First throws when no item
        // matches, and with duplicate SSIDs only the first one is removed.
        var ssidItemToRemove = _ssidsCollection.First(ssidItemVm => ssidItemVm.ExcludedSSID.Equals(ssid, StringComparison.Ordinal));
        int ssidItemToRemoveIndex = _ssidsCollection.IndexOf(ssidItemToRemove);
        _ssidsCollection.RemoveAt(ssidItemToRemoveIndex);

        return ValueTask.CompletedTask;
    }

    public override void Dispose()
    {
        _ssidsCollection.Clear();
        base.Dispose();
    }
}
