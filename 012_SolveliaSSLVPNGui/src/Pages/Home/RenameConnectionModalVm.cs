using System;
using System.Windows.Input;

using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.ModalContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Home;

/// <summary>
/// Modal to rename a connection; the input starts with the current name.
/// </summary>
internal class RenameConnectionModalVm : VmBase
{
    private readonly HomePageState _homePageState;
    private readonly ConnectionObject _connectionObject;
    private readonly INavigator _openErrorModalNavigator;

    public global::Solvelia.SSLVPN.Models.Connection? Connection => _connectionObject.Connection;

    private string _userNameInput;
    /// <summary>
    /// The new connection name.
    /// </summary>
    public string UserNameInput
    {
        get => _userNameInput;
        set
        {
            _userNameInput = value;
            OnPropertyChanged(nameof(UserNameInput));
        }
    }

    public ICommand CloseCommand { get; }
    public ICommand SubmitCommand { get; }

    public RenameConnectionModalVm(
        HomePageModalStateContextWrapper homePageModalStateContextWrapper,
        ConnectionObject connectionObject,
        CreateCommand<RenameConnectionModalVm> modalSaveCommand,
        CreateCommand cancelModalCommand)
    {
        _homePageState = homePageModalStateContextWrapper.HomePageState;
        _connectionObject = connectionObject;
        _openErrorModalNavigator = homePageModalStateContextWrapper.OpenErrorModalNavigator;
        _userNameInput = connectionObject.Connection?.Name ?? string.Empty;

        SubmitCommand = modalSaveCommand.Invoke(this, ExceptionCallback);
        CloseCommand = cancelModalCommand.Invoke();
    }

    private async void ExceptionCallback(Exception ex)
    {
        await _homePageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
        _openErrorModalNavigator.Navigate();
    }
}
