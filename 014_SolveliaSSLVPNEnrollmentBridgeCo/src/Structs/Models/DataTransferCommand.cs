/*
 * Declares two contracts: a mapper that may return null for a command string, and a command that
 * checks CanExecute and runs against a PipeCommand.
 */
using System.Runtime.Versioning;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Utilities;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;
#region Interfaces

[SupportedOSPlatform("windows")]
public interface ICommandMapper
{
    IPipeCommand? CreateCommand(string command);
}


[SupportedOSPlatform("windows")]
public interface IPipeCommand
{
    void Execute(PipeCommand command);
    bool CanExecute();
}
#endregion
