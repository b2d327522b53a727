using System.Security;
using System.Security.Cryptography;
using Solvelia.SSLVPN.Core.Portable.Handler;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.CommandFactories.ContextWrapper.PortableCommandContextWrapper;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Portable.Steps;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Gui.Commands.Portable;

/// <summary>
/// First start of the portable edition with a password: the password, typed twice, encrypts the
/// new database; then settings and connections are loaded and the local configurations are
/// offered for import, if there are any.
/// </summary>
internal class PortableCreatePasswordCommand : PortableBaseCommand
{
    private readonly IPortableStore _portableStore;
    private readonly IPortableAppFunctionsHandler _portableAppFunctionsHandler;
    private readonly Core.IAppSettingsHandler _appSettingsHandler;
    private readonly CreatePasswordControlVm _createPasswordControlVm;
    private readonly INavigator _passwordCreatedCompletedNavigator;
    private readonly INavigator _localConnectionImportModalNavigator;

    public PortableCreatePasswordCommand(PortableCommandPasswordBaseContextWrapper portableCommandPasswordBaseContextWrapper,
                                         CreatePasswordControlVm createPasswordControlVm,
                                         INavigator passwordCreatedCompletedNavigator,
                                         INavigator localConnectionImportModalNavigator)
        : base(portableCommandPasswordBaseContextWrapper.PortbaleCommandConnectionContextWrapper.ConnectionStore,
               portableCommandPasswordBaseContextWrapper.PortbaleCommandConnectionContextWrapper.ConnectionHandler,
               portableCommandPasswordBaseContextWrapper.PortbaleCommandAppContextWrapper.AppSettingsHandler,
               portableCommandPasswordBaseContextWrapper.PortbaleCommandAppContextWrapper.ApplicationStore,
               portableCommandPasswordBaseContextWrapper.Exception)
    {
        _portableStore = portableCommandPasswordBaseContextWrapper.PortableStore;
        _portableAppFunctionsHandler = portableCommandPasswordBaseContextWrapper.PortbaleCommandAppContextWrapper.PortableAppFunctionsHandler;
        _appSettingsHandler = portableCommandPasswordBaseContextWrapper.PortbaleCommandAppContextWrapper.AppSettingsHandler;
        _createPasswordControlVm = createPasswordControlVm;
        _passwordCreatedCompletedNavigator = passwordCreatedCompletedNavigator;
        _localConnectionImportModalNavigator = localConnectionImportModalNavigator;
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        var password = _createPasswordControlVm.PasswordInput;
        if (password.Length == 0 || !AreEqual(password, _createPasswordControlVm.PasswordInputRepeat))
        {
            throw new ArgumentException(ErrorCode.PASSWORD_INVALID.GetErrorString());
        }

        _portableStore.SetAppPassword(ref password);
        _portableStore.SetIsEncrypted(true);

        await _portableAppFunctionsHandler.InitializeDbAsync();
        await InitializeSavedSettingsAsync();

        var settings = _appSettingsHandler.Settings;
        settings.IsSecure = true;
        settings.AppPassword = password.Copy();
        await _appSettingsHandler.SetAppSettingsAsync(settings);

        await InitializeConnectionsAsync();

        if (_portableStore.ShouldImportConfigs)
        {
            _localConnectionImportModalNavigator.Navigate();
        }
        else
        {
            _passwordCreatedCompletedNavigator.Navigate();
        }
    }

    private static bool AreEqual(SecureString first, SecureString second)
    {
        var firstBytes = SecureStringConverter.SecureStringToBytes(first);
        var secondBytes = SecureStringConverter.SecureStringToBytes(second);
        try
        {
            return CryptographicOperations.FixedTimeEquals(firstBytes, secondBytes);
        }
        finally
        {
            CryptographicOperations.ZeroMemory(firstBytes);
            CryptographicOperations.ZeroMemory(secondBytes);
        }
    }
}
