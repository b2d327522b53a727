using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DataTransfere.Communication.Commands;

namespace Solvelia.SSLVPN.Core;

/// <summary>
/// Builds the command that handles a message received from the service.
/// </summary>
public interface ICommandMapper
{
    public IDataCommand? CreateDataCommand(CommandTypes commandType);
    public IPipeCommand? CreatePipeCommand(CommandTypes commandType);
}
