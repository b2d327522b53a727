using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Commands
{
    /// <summary>
    /// Legacy IPipeCommand interface
    /// </summary>

    public interface IPipeCommand
    {
        /// <summary>
        /// Handles commands of the legacy PipeCommand format, not DataCommand.
        /// </summary>
        Task Execute(PipeCommand pipeCommand);
        /// <summary>
        /// Lets the command check whether it may run before Execute is called.
        /// </summary>
        bool CanExecute();  // Allow the command to validate itself
    }
}
