/*
 * Passes diagnosis, public IP lookup, initialization and report writing through to an inner
 * handler made by NetworkServicesFactory. The server and VPN connectivity checks return without
 * doing anything. Results given to SetDiagnosisResult are raised on this class's own event.
 */
using Solvelia.SSLVPN.Core.Stores;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Networks;

namespace Solvelia.SSLVPN.Core.Portable.Handler;

/// <inheritdoc/>
internal class PortableClientDiagnosisHandler : IDiagnosisHandler
{
	/// <summary>
	/// Service handler for diagnosis tasks.
	/// </summary>
	private readonly IDiagnosisHandler _diagnosisHandler;

	/// <inheritdoc />
	public event EventHandler<DiagnosisResult>? DiagnosisResultEvent;

	/// <summary>
	/// Initialize new instance of <see cref="PortableClientDiagnosisHandler"/>.
	/// </summary>
	public PortableClientDiagnosisHandler()
	{
		_diagnosisHandler = NetworkServicesFactory.CreateDiagnosisHandler();
	}

	/// <inheritdoc />
	public async Task<DiagnosisResult> GetDiagnosis(Connection connection)
	{
		return await _diagnosisHandler.GetDiagnosis(connection);
	}

	/// <inheritdoc />
	public async Task GetPublicIP()
	{
		await _diagnosisHandler.GetPublicIP();
	}

	/// <inheritdoc />
	public void GetServerConnectivity()
	{
		// Does no work, so callers get no server connectivity result from this class.
		return;
	}

	/// <inheritdoc />
	public void GetVPNConnectivity(List<string> errorMessages)
	{
		return;
	}

	/// <inheritdoc />
	public void Initialize(Connection connection)
	{
		_diagnosisHandler.Initialize(connection);
	}

	/// <inheritdoc />
	public void SetDiagnosisResult(DiagnosisResult diagnosisResult)
	{
		// Raises only this wrapper's event, so subscribers attached to the inner handler are not
		// notified.
		DiagnosisResultEvent?.Invoke(this, diagnosisResult);
	}

	/// <inheritdoc />
	public void WriteReport(string path)
	{
		_diagnosisHandler.WriteReport(path);
	}
}
