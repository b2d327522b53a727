/*
 * Presents the result of a diagnosis run for one connection as pairs of display text and a success
 * or failure type. The constructor subscribes to the diagnosis handler before executing the
 * diagnosis command, so a result raised during that call still arrives. Each result replaces the
 * stored DiagnosisResult, and every displayed property is re-announced. Values that are not yet
 * available read as empty or zero and so map to ERROR_FAILURE. The connection name and VPN status
 * come from the connection object, not from the diagnosis result.
 */
using System;

using Solvelia.SSLVPN.Core;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Pages.Diagnosis
{
	// ------------------------------------------------------------------------
	// Diagnosis Page ViewModel
	// ------------------------------------------------------------------------

	internal class DiagnosisPageVm : VmBase
	{
		private readonly IDiagnosisHandler _diagnosisHandler;
		private readonly ConnectionObject _connectionObject;

		/// <summary>
		/// Starts as an empty result so the getters work before the first event arrives. Its nested
		/// parts may still be null, which is why every read uses null-conditional access.
		/// </summary>
		private DiagnosisResult _diagnosisResult = new();

		public String ConnectionName
		{
			get => _connectionObject.Connection.Name;
		}

		public String HostResolveSource
		{
			// A missing RemoteServer or name gives an empty string, which HostResolveSourceType
			// then reports as a failure.
			get => _diagnosisResult.RemoteServer?.Name ?? String.Empty;
		}

		public ErrorTypes HostResolveSourceType
		{
			get => String.IsNullOrEmpty(HostResolveSource) ? ErrorTypes.ERROR_FAILURE : ErrorTypes.ERROR_SUCCESS;
		}

		public String HostResolved
		{
			get => _diagnosisResult.RemoteServer?.IP ?? String.Empty;
		}

		public ErrorTypes HostResolvedType
		{
			get => String.IsNullOrEmpty(HostResolved) ? ErrorTypes.ERROR_FAILURE : ErrorTypes.ERROR_SUCCESS;
		}

		private Int32 NumericHostPort
		{
			// A missing port, or text that does not parse as Int32, becomes 0. For example, "12"
			// gives 12 and "abc" gives 0.
			get => Int32.TryParse(_diagnosisResult.RemoteServer?.Port, out var port) ? port : 0;
		}

		public String HostPort
		{
			get => NumericHostPort.ToString();
		}

		public ErrorTypes HostPortType
		{
			// Zero also marks the not-available case, so a port that really parses as 0 shows as a
			// failure too.
			get => NumericHostPort == 0 ? ErrorTypes.ERROR_FAILURE : ErrorTypes.ERROR_SUCCESS;
		}

		private Boolean HostIsReachabel
		{
			// Any missing link in the chain counts as not reachable.
			get => _diagnosisResult.ServerConnectivity?.Reachability?.IsReachable ?? false;
		}

		public ErrorTypes HostIsReachabelType
		{
			get => !HostIsReachabel ? ErrorTypes.ERROR_FAILURE : ErrorTypes.ERROR_SUCCESS;
		}

		public String VpnStatus
		{
			get => _connectionObject.Connection.Status.ToString();
		}

		public ErrorTypes VpnStatusType
		{
			// Success only if LastConnect, compared as Unix seconds, is later than two hours
			// before now. For example, with now at 10 000 000 s the cutoff is 9 992 800 s (10 000
			// 000 − 7 200).
			get => _connectionObject.Connection.Context.LastConnect > DateTimeOffset.Now.AddHours(-2).ToUnixTimeSeconds() ? ErrorTypes.ERROR_SUCCESS : ErrorTypes.ERROR_FAILURE;
		}

		public String PublicIp
		{
			get => _diagnosisResult.PublicIP?.IP ?? String.Empty;
		}

		public ErrorTypes PublicIpType
		{
			get => String.IsNullOrEmpty(PublicIp) ? ErrorTypes.ERROR_FAILURE : ErrorTypes.ERROR_SUCCESS;
		}

		public System.Windows.Input.ICommand DiagnosisCommand { get; }
		public System.Windows.Input.ICommand CloseCommand { get; }

		// ------------------------------------------------------------------------
		// Constructor
		// ------------------------------------------------------------------------

		public DiagnosisPageVm(
			IDiagnosisHandler diagnosisHandler,
			ConnectionObject connectionObject,
			CreateCommand<ConnectionObject> diagnosisCommand,
			CreateCommand navigateHomePageCommand)
		{
			_diagnosisHandler = diagnosisHandler;

			_connectionObject = connectionObject;
			DiagnosisCommand = diagnosisCommand(_connectionObject, (exception) => { return; });
			CloseCommand = navigateHomePageCommand();

			// Register event handling
			RegisterEvents();

			// Start Diagnosis
			DiagnosisCommand.Execute(null);
		}

		// ------------------------------------------------------------------------
		// Event Registration Methods
		// ------------------------------------------------------------------------
		private void RegisterEvents()
		{
			// The null-forgiving operator only silences a nullability mismatch with the event's
			// delegate type and has no runtime effect.
			_diagnosisHandler.DiagnosisResultEvent += OnDiagnosisResult!;
		}

		private void UnregisterEvents()
		{
			_diagnosisHandler.DiagnosisResultEvent -= OnDiagnosisResult!;
		}

		// ------------------------------------------------------------------------
		// Event handling
		// ------------------------------------------------------------------------
		private void OnDiagnosisResult(object sender, DiagnosisResult args)
		{
			// The whole result is replaced, so parts missing from a newer result read as empty or
			// failure rather than keeping earlier values.
			_diagnosisResult = args;
			UpdateProperties();
		}

		// ------------------------------------------------------------------------
		// Methods
		// ------------------------------------------------------------------------
		private void UpdateProperties()
		{
			OnPropertyChanged(nameof(HostResolveSource));
			OnPropertyChanged(nameof(HostResolveSourceType));

			OnPropertyChanged(nameof(HostResolved));
			OnPropertyChanged(nameof(HostResolvedType));

			OnPropertyChanged(nameof(HostPort));
			OnPropertyChanged(nameof(HostPortType));

			// HostIsReachabel itself is private, so only its derived type is announced.
			OnPropertyChanged(nameof(HostIsReachabelType));

			OnPropertyChanged(nameof(VpnStatus));
			OnPropertyChanged(nameof(VpnStatusType));

			OnPropertyChanged(nameof(PublicIp));
			OnPropertyChanged(nameof(PublicIpType));
		}

		// ------------------------------------------------------------------------
		// Override Dispose method
		// ------------------------------------------------------------------------
		public override void Dispose()
		{
			// Without detaching, the diagnosis handler would keep calling this instance after it
			// is disposed.
			UnregisterEvents();
			base.Dispose();
		}
	}
}
