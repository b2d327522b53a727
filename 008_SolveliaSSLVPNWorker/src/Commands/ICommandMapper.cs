using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;

namespace Solvelia.SSLVPN.Worker.Commands
{
    /// <summary>
    /// Builds the command that handles a message received from the client: JSON pipe commands and
    /// binary data commands on the async pipe, load commands on the protection pipe.
    /// </summary>
    internal interface ICommandMapper
    {
        IPipeCommand? CreatePipeCommand(CommandTypes commandType);
        IDataCommand? CreateDataCommand(CommandTypes commandType);
        ILoadCommand? CreateLoadCommand(CommandTypes commandType);
    }
}
