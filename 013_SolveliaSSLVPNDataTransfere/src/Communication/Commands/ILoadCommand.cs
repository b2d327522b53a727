using Solvelia.SSLVPN.DataTransfere.Enumerations;
using System.Diagnostics.CodeAnalysis;

namespace Solvelia.SSLVPN.DataTransfere.Communication.Commands;

/// <summary>
/// Interface defining the structure and execution method for load commands.
/// </summary>
public interface ILoadCommand
{
    /// <summary>
    /// Executes the load command using the provided protection server pipe.
    /// </summary>
    /// <param name="protectionServerPipe">The protection server pipe the command works with.</param>
    /// <param name="receivedCommand">The request as received: the pipe command of a JSON request, the data command of a binary one.</param>
    void Execute(IProtectionServerPipe protectionServerPipe, object receivedCommand);

}
