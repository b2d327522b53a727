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
    void Execute(IProtectionServerPipe protectionServerPipe);

}
