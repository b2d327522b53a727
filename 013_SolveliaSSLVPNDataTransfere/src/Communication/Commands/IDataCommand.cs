using Solvelia.SSLVPN.DataTransfere.Enumerations;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.DataTransfere.Communication.Commands;

/// <summary>
/// Interface defining the structure and execution method for data process commands.
/// </summary>
public interface IDataCommand
{
    /// <summary>
    /// Executes the defined data process with the provided data command.
    /// </summary>
    /// <param name="dataCommand">The data command to be executed.</param>
    /// <returns>A task representing the asynchronous execution of the command.</returns>
    Task Execute(DataTranfereCommand dataCommand);

    /// <summary>
    /// Check if the command can be executed
    /// </summary>
    /// <returns>True if the command can be executed, otherwise false.</returns>
    bool CanExecute();
}
