/*
 * Backs a modal that edits the list of excluded IP entries for one connection. The constructor
 * takes shared state, an error navigator and command factories from the two context wrappers,
 * binds the close, apply and add commands, then fills the observable list from the connection's
 * stored exclusions. Each list item gets its own remove command carrying its value, which calls
 * back into RemoveFromCollectionAsync. Adds and removes change only the local list, and nothing
 * here writes to the connection. Command failures go to one callback that records an error and
 * opens the error modal.
 */
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Utilities;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

internal class ExcludeIPsModalControlVm : VmBase
{
    private readonly HomePageState _homePageState;
    private readonly ConnectionObject _connectionObject;
    /// <summary>
    /// Called once per item to build its remove command from this view model, the item value and
    /// the error callback.
    /// </summary>
    private readonly CreateCommand<ExcludeIPsModalControlVm, string> _createRemoveFromCollectionCommand;    
    private readonly Func<string, ICommand, ExcludedIPsItemControlVm> _createExcludedIPsItemControl;
    private readonly Navigators.INavigator _openErrorModalNavigator;

    public string ConnectionName => _connectionObject.Connection.Name;

    public string IpInput
    {
        get => _ipInput;
        set
        {
            _ipInput = value;
            OnPropertyChanged(nameof(IpInput));
        }
    }

    public ObservableCollection<ExcludedIPsItemControlVm> IPCollection => _ipsCollection;

    public ICommand CloseCommand { get; }
    public ICommand ApplyCommand { get; }
    public ICommand AddToCollectionCommand { get; }

    /// <summary>
    /// Field initializers run before the constructor body, so the list exists when Initialize adds
    /// to it.
    /// </summary>
    private readonly ObservableCollection<ExcludedIPsItemControlVm> _ipsCollection = [];
    private string _ipInput = string.Empty;

    public ExcludeIPsModalControlVm(
        HomePageModalStateContextWrapper homePageModalStateContextWrapper,
        ConnectionObject connectionObject,
        ExcludeIPsModalCommandContextWrapper excludeIPsModalCommandContextWrapper,
        Func<string, ICommand, ExcludedIPsItemControlVm> createExcludedSSIDItemControl)
    {
        _homePageState = homePageModalStateContextWrapper.HomePageState;
        _connectionObject = connectionObject;
        _openErrorModalNavigator = homePageModalStateContextWrapper.OpenErrorModalNavigator;

        _createExcludedIPsItemControl = createExcludedSSIDItemControl;
        _createRemoveFromCollectionCommand = excludeIPsModalCommandContextWrapper.RemoveFromCollectionCommand;

        CloseCommand = excludeIPsModalCommandContextWrapper.CloseCommand();
        // Apply and add are bound to this instance and to ExceptionCallback, so their failures
        // reach the error modal.
        ApplyCommand = excludeIPsModalCommandContextWrapper.ApplyCommand(this, ExceptionCallback);
        AddToCollectionCommand = excludeIPsModalCommandContextWrapper.AddToCollectionCommand(this, ExceptionCallback);

        // Must come after both factory fields are assigned, because it calls each of them for
        // every stored exclusion.
        Initialize();
    }

    private void Initialize()
    {
        foreach (var excludedIP in _connectionObject.Connection.ExcludedIPs)
        {
            _ipsCollection.Add(_createExcludedIPsItemControl(excludedIP,
                _createRemoveFromCollectionCommand(this, excludedIP, ExceptionCallback)));
        }
    }

    /// <summary>
    /// Awaits storing the error in the shared home page state before navigating, so the error modal
    /// opens with the error already set.
    /// </summary>
    private async void ExceptionCallback(Exception ex)
    {
        await _homePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ApplicationResourceExtension.GetErrorString(Solvelia.SSLVPN.Enumerations.ErrorCode.INTERNAL_ERROR, ex.Message));
        _openErrorModalNavigator.Navigate();
    }

    public ValueTask AddToCollectionAsync()
    {
        string parsedIpInput = _ipInput.Trim();
        if(string.IsNullOrEmpty(parsedIpInput) is false && parsedIpInput.Contains('/'))
        {
            string validIpAdress = IpAdressValidator.TryGetValidIpAdress(parsedIpInput);
            // A null or empty result from the validator means the input was rejected, and it is
            // dropped silently.
            if(string.IsNullOrEmpty(validIpAdress) is false)
            {
                // Compares the validator's output ordinally with the existing items, so an entry
                // already in the list is not added a second time.
                var ipToAdd = _ipsCollection.FirstOrDefault(ipItemVm => ipItemVm.ExcludedIP.Equals(validIpAdress, StringComparison.Ordinal));
                if(ipToAdd is null)
                {
                    IPCollection.Add(_createExcludedIPsItemControl(validIpAdress,
                        _createRemoveFromCollectionCommand(this, validIpAdress, ExceptionCallback)));            
                }
            }
        }

        return ValueTask.CompletedTask;
    }

    public ValueTask RemoveFromCollectionAsync(string ssid)
    {
        // First throws if no item matches the given value, so the value must come from an existing
        // item's remove command.
        var ipToRemove = _ipsCollection.First(ipItemVm => ipItemVm.ExcludedIP.Equals(ssid, StringComparison.Ordinal));
        int ipToRemoveIndex = _ipsCollection.IndexOf(ipToRemove);
        _ipsCollection.RemoveAt(ipToRemoveIndex);

        return ValueTask.CompletedTask;
    }

    public override void Dispose()
    {
        _ipsCollection.Clear();
        base.Dispose();
    }
}
