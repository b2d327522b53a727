/*
 * Shows a new Wg connection as two text blocks laid out as config-style "Key = value" lines, one
 * for the interface and one for the peer. The text is read from the shared
 * ConnectionCreationObject on each property read. Optional lines are left out when their source is
 * empty. SubmitCommand routes failures to ExceptionCallback, which stores an ERROR_FAILURE error
 * and opens the error modal.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Factories.ViewModelFactories.ContextWrappers.GuidedContextWrappers;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.Gui.Pages.Guided.SummaryStep
{
    internal class WgSummaryStepControlVm : VmBase
    {
        private readonly GuidedPageState _guidedPageState;
        private readonly GuidedStepsControlState _guidedStepsControlState;
        private readonly INavigator _openErrorModalNavigator;
        private ConnectionCreationObject NewConnection => _guidedStepsControlState.ConnectionCreationObject;

        /// <summary>
        /// Rebuilt on every read; nothing here raises a change notification for it.
        /// </summary>
        public string InterfaceDisplay => FormatInterface();

        public string PeerDisplay => FormatPeer();
        public ICommand SubmitCommand { get; }
        public ICommand BackCommand { get; }

        public WgSummaryStepControlVm(GuidedStateContextWrapper stateContextWrapper,
            CreateCommand<WgSummaryStepControlVm> guidedStepsSubmitCommand,
            CreateCommand createWgOptionsStepNavigateCommand)
        {
            _guidedPageState = stateContextWrapper.GuidedPageState;
            _guidedStepsControlState = stateContextWrapper.GuidedStepsControlState;
            _openErrorModalNavigator = stateContextWrapper.OpenErrorModalNavigator;

            SubmitCommand = guidedStepsSubmitCommand.Invoke(this, ExceptionCallback);
            BackCommand = createWgOptionsStepNavigateCommand.Invoke();
        }

        private async void ExceptionCallback(Exception ex)
        {
            if (ex is GuidedStepException guidedStepException)
            {
                await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE,
                    guidedStepException.Error.GetErrorString());
                _openErrorModalNavigator.Navigate();
            }
            else
            {
                await _guidedPageState.SetErrorAsync(ErrorTypes.ERROR_FAILURE, ex.Message);
                _openErrorModalNavigator.Navigate();
            }
        }

        /// <summary>
        /// The private key line always shows a fixed mask and never the key. Address is always
        /// written, even when WgConfig is null, and then has an empty value. DNS, MTU and
        /// ListenPort appear only when set, with DNS names joined by ", ". For example, two DNS
        /// servers give one line, "DNS = name1, name2".
        /// </summary>
        private string FormatInterface()
        {
            var builder = new StringBuilder();
            builder.AppendLine("PrivateKey = ***********************************");
            builder.AppendLine($"Address = {NewConnection.WgConfig?.Address}");
            if (NewConnection.DnsServers.Count > 0)
            {
                builder.AppendLine(
                    $"DNS = {string.Join(", ", NewConnection.DnsServers.Select(remoteServer => remoteServer.Name))}");
            }

            if (!string.IsNullOrEmpty(NewConnection.WgConfig?.MTU))
            {
                builder.AppendLine($"MTU = {NewConnection.WgConfig?.MTU}");
            }

            if (!string.IsNullOrEmpty(NewConnection.WgConfig?.ListenPort))
            {
                builder.AppendLine($"ListenPort = {NewConnection.WgConfig?.ListenPort}");
            }

            return builder.ToString();
        }


        /// <summary>
        /// PublicKey is always written after being converted to a plain string. AllowedIPs,
        /// Endpoint and PersistentKeepalive appear only when set. Each endpoint shows as
        /// "name:port", and a null allowed-IP name shows as an empty entry.
        /// </summary>
        private string FormatPeer()
        {
            var builder = new StringBuilder();
            builder.AppendLine($"PublicKey = {NewConnection.PublicKey.ConvertToUnsecureString()}");
            if (NewConnection.AllowedIps.Count > 0)
            {
                builder.AppendLine(
                    $"AllowedIPs = {string.Join(", ", NewConnection.AllowedIps.Select(remoteServer => remoteServer.Name ?? ""))}");
            }

            if (NewConnection.EndpointServers.Count > 0)
            {
                builder.AppendLine(
                    $"Endpoint = {string.Join(", ", NewConnection.EndpointServers.Select(remoteServer => remoteServer.Name + ":" + remoteServer.Port))}");
            }

            if (!string.IsNullOrEmpty(NewConnection.WgConfig?.PersistentKeepalive))
            {
                builder.AppendLine($"PersistentKeepalive = {NewConnection.WgConfig?.PersistentKeepalive}");
            }

            // The PresharedKey line takes its value from RootCa, converted to a plain string, and
            // appears only when RootCa is not empty.
            if (NewConnection.RootCa.Length > 0)
            {
                builder.AppendLine($"PresharedKey = {NewConnection.RootCa.ConvertToUnsecureString()}");
            }

            return builder.ToString();
        }
    }
}
