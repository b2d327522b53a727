/*
 * Applies a profile received over the pipe: the profile goes to the app functions handler, then
 * the startup registration is brought in line with it. The profile's startup setting comes first,
 * and only when it is not deactivated do the local app settings decide whether to register.
 */
namespace Solvelia.SSLVPN.Core.Commands.Cloud;

using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Profiles;
using Solvelia.SSLVPN.Profiles.Enumerations;
using Solvelia.SSLVPN.RegistryProviders;

internal class ProfileChangedCommand(IAppSettingsHandler _appSettingsHandler,
                                     IClientRegistryProvider _clientRegistryProvider,
                                     IAppFunctionsHandler _appFunctionsHandler) : PipeCommandBase
{
    /// <summary>
    /// A deactivated profile startup unregisters. Otherwise, registration with the running
    /// executable's path happens only if the app settings enable startup; if they don't, nothing
    /// changes.
    /// </summary>
    private void RegisterStartup(Profile profile)
    {
        if ((profile is not null && profile.Settings.Startup == SettingsType.Deactivated) ||
            (profile is not null && profile.Settings.Startup == SettingsType.Deactivated))
        {
            _clientRegistryProvider.RegisterStartup(false);
        }
        else
        {
            if (_appSettingsHandler.Settings.Startup)
            {
                _clientRegistryProvider.RegisterStartup(true, Environment.ProcessPath);
            }
        }
    }

    protected override Task ExecuteAsync(PipeCommand pipeCommand)
    {
        var profile = Solvelia.SSLVPN.DataTransfere.Utilities.ReceiveHandler.Handle<Profile>(pipeCommand.DataObject.Data);

        ArgumentNullException.ThrowIfNull(profile, nameof(Profile));

        _appFunctionsHandler.SetProfileAsync(profile);

        RegisterStartup(profile);

        return Task.CompletedTask;
    }
}
