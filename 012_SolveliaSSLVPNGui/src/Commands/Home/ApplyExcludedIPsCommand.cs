/*
 * Writes the IP list edited in the exclude-IPs modal onto the connection, saves it through the
 * connection handler and then closes the modal. The list is assigned before the update call so the
 * saved connection carries it. The modal closes only after the awaited update returns, so an
 * update that throws leaves the modal open.
 */
using System.Linq;
using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.Pages.Home;

namespace Solvelia.SSLVPN.Gui.Commands.Home
{
    internal class ApplyExcludedIPsCommand: BaseCommandAsync
    {
        private readonly IConnectionHandler _connectionHandler;
        private readonly ExcludeIPsModalControlVm _excludeIPModalControlVm;
        private readonly ConnectionObject _connectionObject;
        private readonly INavigator _closeModalNavigator;

        public ApplyExcludedIPsCommand(IConnectionHandler connectionHandler, ExcludeIPsModalControlVm excludeIpModalControlVm, ConnectionObject connectionObject, INavigator closeModalNavigator, Action<Exception> executingException) : base(executingException)
        {
            _connectionHandler = connectionHandler;
            _excludeIPModalControlVm = excludeIpModalControlVm;
            _connectionObject = connectionObject;
            _closeModalNavigator = closeModalNavigator;
        }

        protected override async Task ExecuteAsync(object parameter)
        {
            // Replaces the whole list with a new list of each row's ExcludedIP, so a modal with no
            // rows gives an empty list.
            _connectionObject.Connection.ExcludedIPs = _excludeIPModalControlVm.IPCollection.Select(ip => ip.ExcludedIP).ToList()!;
            await _connectionHandler.UpdateConnectionAsync(_connectionObject.Connection);
            _closeModalNavigator.Navigate();
        }
    }
}
