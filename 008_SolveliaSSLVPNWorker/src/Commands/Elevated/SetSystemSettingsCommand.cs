/*
 * Applies system settings sent by an elevated pipe client. The payload is parsed into a settings
 * DTO and written through the registry provider. Only when that write succeeds are the settings
 * copied into the service store, so the in-memory settings track what was stored.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Stores;

namespace Solvelia.SSLVPN.Worker.Commands.Elevated;

[SupportedOSPlatform("Windows")]
internal class SetSystemSettingsCommand : BasePipeCommand, IPipeCommand
{
    private readonly ServiceStore _serviceStore;
    private readonly AsyncPipeHandler _asyncPipeHandler;

    private readonly IServiceRegistryProvider _serviceRegistryProvider;

    public SetSystemSettingsCommand(
        ServiceStore serviceStore,
        AsyncPipeHandler pipeServer,
        IServiceRegistryProvider serviceRegistryProvider
    )
    {
        _serviceStore = serviceStore;
        _asyncPipeHandler = pipeServer;
        _serviceRegistryProvider = serviceRegistryProvider;
    }

    public override bool CanExecute() => _asyncPipeHandler.ClientIsElevated;

    /// <summary>
    /// The work is synchronous and returns a completed Task; a payload that does not parse throws
    /// before anything is written.
    /// </summary>
    public Task Execute(PipeCommand pipeCommand)
    {
        var systemSettingsDTO =
            ReceiveHandler.Handle<SystemSettingsDTO>(pipeCommand.DataObject.Data)
            ?? throw new InvalidOperationException("DeleteSystemUserCredentialsCommand");

        // The second argument is null. On failure the store keeps its previous settings, and the
        // client gets no reply in either case.
        var wasSuccessful = _serviceRegistryProvider.SetSettings(systemSettingsDTO, null);

        if (wasSuccessful)
        {
            _serviceStore.SetSystemSettings(systemSettingsDTO.ToSystemSettings());
        }

        return Task.CompletedTask;
    }
}
