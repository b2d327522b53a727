/*
 * Prints a fixed usage list to the console, then shuts the application down with exit code 0.
 * CanExecute returns true, so any user can run it.
 */
using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Core.ComandLine.Commands;

internal class HelpCliCommand : CliCommandBase, ICliCommand
{
    private readonly ILogger _logger;

    public HelpCliCommand(ILoggerFactory loggerFactory)
    {
        _logger = loggerFactory.CreateLogger<HelpCliCommand>();
    }

    public bool CanExecute() => true;

    public Task Execute(CliOptions cliOption)
    {
        // The logger scope only tags log entries; the usage text itself goes straight to Console,
        // not through the logger.
        using (_logger.BeginScope("Command Line Input"))
        {
            Console.WriteLine("/enrollment , have to apply an base64 ecoded jwt token");

            Console.WriteLine("/log <path> , exports complete log");
            Console.WriteLine("/migrate , migrates all connections from client 2.0");
            Console.WriteLine("/sys-migrate , migrates all connections from client 2.0 as system connections");

            Console.WriteLine("/import <path> , imports an connection");
            Console.WriteLine("/sys-import <path> , imports a system connection");

            Console.WriteLine("/block-password-reset <True/False>, blocks the credential delete dialog on auth failures");
            Console.WriteLine("/split-dns <True/False> , de-/activates split-dns for this machine");
            Console.WriteLine("/block-update-dialog <True/False> , blocks the update dialog");
        }
        // Exit code 0 is used unconditionally, and the returned task is already complete.
        CloseApplication(0);
        return Task.CompletedTask;
    }
}
