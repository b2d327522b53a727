using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;
using Solvelia.SSLVPN.DataTransfere.Enumerations;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using Solvelia.SSLVPN.Profiles;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Utilities;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.Commands.Loading
{
    [SupportedOSPlatform("Windows")]
    internal class LoadProfileCommand : ILoadCommand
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

            var dataTransfere = new DataTranfereCommand()
            {
                DataTypes = DataTypes.JsonData
            };

            byte[]? data = null;
            try
            {
                data = SendHandler.Handle(commandProfiles);
                dataTransfere.Data = data;
                protectionServerPipe?.Send(dataTransfere);
            }
            finally
            {
                DataWiper.ClearNullableByteArray(ref data);
            }
        }
    }
}
