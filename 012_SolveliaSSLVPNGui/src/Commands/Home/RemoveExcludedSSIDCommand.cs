/*
 * Removes one excluded SSID, bound to the command at construction, from the exclude-SSID modal's
 * collection. It throws InvalidOperationException for a null or empty SSID, then for a missing
 * view model, and only after both checks pass does it await the removal.
 */
using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Commands.Home;

internal class RemoveExcludedSSIDCommand : BaseCommandAsync
{
    private readonly string _excludedSSID;
    private readonly ExcludeSSIDModalControlVm _excludeSSIDModalVm;

    public RemoveExcludedSSIDCommand(string excludedSSID, ExcludeSSIDModalControlVm excludeSSIDModalVm, Action<Exception> executingException)
        : base(executingException)
    {
        _excludedSSID = excludedSSID;
        _excludeSSIDModalVm = excludeSSIDModalVm;
    }

    protected override async Task ExecuteAsync(object parameter)
    {
        if (string.IsNullOrEmpty(_excludedSSID))
        {
            throw new InvalidOperationException("Invalid ssid.");
        }

        if (_excludeSSIDModalVm == null)
        {
            throw new InvalidOperationException("Invalid view model.");
        }

        await _excludeSSIDModalVm.RemoveFromCollectionAsync(_excludedSSID);
    }
}
