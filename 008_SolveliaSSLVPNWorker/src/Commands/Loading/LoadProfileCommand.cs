/*
 * Answers a profile load request. The profile is read through
 * IServiceRegistryProvider.ReadProfile, wrapped in a PipeCommand tagged CMD_LOAD_PROFILE with a
 * PROFILE payload, and sent back over the given protection server pipe with
 * LoadCommandBase.SendAnswer. The received command object is not inspected.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.Profiles;
using Solvelia.SSLVPN.RegistryProviders;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.Loading
{
    [SupportedOSPlatform("Windows")]
    internal class LoadProfileCommand : LoadCommandBase, ILoadCommand
    {
        private readonly IServiceRegistryProvider _serviceRegistryProvider;

        public LoadProfileCommand(IServiceRegistryProvider serviceRegistryProvider)
        {
            _serviceRegistryProvider = serviceRegistryProvider;
        }

        public void Execute(DataTransfere.Communication.IProtectionServerPipe protectionServerPipe, object receivedCommand)
        {
            Profile profile = _serviceRegistryProvider.ReadProfile();
            var commandProfiles = new PipeCommand(CommandTypes.CMD_LOAD_PROFILE, PayloadTypes.PROFILE, profile);
            SendAnswer(protectionServerPipe, commandProfiles);
        }
    }
}
