/*
 * Removes one excluded IP, fixed when the command is created, from the exclude-IPs modal's
 * collection. An empty value or a missing view model throws InvalidOperationException before the
 * removal is attempted, and the value is checked first.
 */
using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

internal class RemoveExcludedIPCommand : BaseCommandAsync
{
    private readonly string _excludedIP;
    private readonly ExcludeIPsModalControlVm _excludeIPModalVm;

    public RemoveExcludedIPCommand(string excludedIP, ExcludeIPsModalControlVm excludeIPModalVm, Action<Exception> executingException)
        : base(executingException)
    {
        _excludedIP = excludedIP;
        _excludeIPModalVm = excludeIPModalVm;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        if (string.IsNullOrEmpty(_excludedIP))
        {
            throw new InvalidOperationException("Invalid ssid.");
        }

        if (_excludeIPModalVm == null)
        {
            throw new InvalidOperationException("Invalid view model.");
        }

        await _excludeIPModalVm.RemoveFromCollectionAsync(_excludedIP);
    }
}
