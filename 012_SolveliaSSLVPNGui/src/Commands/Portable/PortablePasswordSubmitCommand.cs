using Solvelia.SSLVPN.Core.Portable.Data;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.PortableCommandContextWrapper;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Portable;

namespace Solvelia.SSLVPN.Gui.Commands.Portable;

/// <summary>
/// Unlocks the encrypted portable database with the typed password, then loads settings and
/// connections and shows the home page.
/// </summary>
internal class PortablePasswordSubmitCommand : PortableBaseCommand
{
    private readonly IDbAppSettingsService _dbAppSettingsService;
    private readonly IPortableStore _portableStore;
    private readonly INavigator _passwordSubmitNavigator;
    private readonly AppPasswordModalVm _appPasswordModalVm;

    public PortablePasswordSubmitCommand(IDbAppSettingsService dbAppSettingsService,
                                         PortableCommandPasswordBaseContextWrapper portableCommandPasswordBaseContextWrapper,
                                         INavigator passwordSubmitNavigator,
                                         AppPasswordModalVm appPasswordModalVm)
        : base(portableCommandPasswordBaseContextWrapper.PortbaleCommandConnectionContextWrapper.ConnectionStore,
               portableCommandPasswordBaseContextWrapper.PortbaleCommandConnectionContextWrapper.ConnectionHandler,
               portableCommandPasswordBaseContextWrapper.PortbaleCommandAppContextWrapper.AppSettingsHandler,
               portableCommandPasswordBaseContextWrapper.PortbaleCommandAppContextWrapper.ApplicationStore,
               portableCommandPasswordBaseContextWrapper.Exception)
    {
        _dbAppSettingsService = dbAppSettingsService;
        _portableStore = portableCommandPasswordBaseContextWrapper.PortableStore;
        _passwordSubmitNavigator = passwordSubmitNavigator;
        _appPasswordModalVm = appPasswordModalVm;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        var password = _appPasswordModalVm.PasswordInput;
        var settings = _dbAppSettingsService.GetSettings();
        if (settings is null || password.Length == 0 || !_portableStore.CheckAppPassword(ref password, settings))
        {
            throw new UnauthorizedAccessException(ErrorCode.PASSWORD_INVALID.GetErrorString());
        }

        _portableStore.SetAppPassword(ref password);

        await InitializeSavedSettingsAsync();
        await InitializeConnectionsAsync();

        _passwordSubmitNavigator.Navigate();
    }
}
