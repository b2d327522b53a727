using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Models.Diagnosis;

namespace Solvelia.SSLVPN.Core.Handler
{
    /// <summary>
    /// ClientDiagnosisHandler is a wrapper for standardized named pipes IPC in order to communicate with the SSLService
    /// </summary>
    internal class ClientDiagnosisHandler : IDiagnosisHandler
    {
        private readonly IAsyncPipeHandler _asyncClientPipe;
        private readonly IClientLogger _logger;
        private Connection? _connection;
        private string? _path;

        /// <summary>
        /// DiagnosisResult Event. Return last diagnosis
        /// </summary>
        public event EventHandler<DiagnosisResult>? DiagnosisResultEvent;

        /// <summary>
        /// Initialize a new ClientDiagnosisHandler
        /// </summary>
        /// <param name="asyncClientPipe">Async client pipe as named pipe handler</param>
        /// <param name="logProvider">Logger</param>
        public ClientDiagnosisHandler(IAsyncPipeHandler asyncClientPipe, IClientLogger logProvider)
        {
            _logger = logProvider;
            _asyncClientPipe = asyncClientPipe;
        }

        /// <summary>
        /// Initializes the client diagnosis handler with the specified connection settings.
        /// Must be called before performing any diagnosis operations.
        /// </summary>
        /// <param name="connection">The connection instance to be used for diagnosis. Cannot be null.</param>
        public void Initialize(Connection connection)
        {
            _connection = connection;
            // The safe copy is sent to the service; its private key, user name and password are
            // cleared first so those values are not sent.
            ConnectionSafeDTO dto = _connection.ToSafeDTO();
            dto.PrivateKey?.Clear();
            dto.UserName?.Clear();
            dto.UserPass?.Clear();

            // Fire-and-forget: the send is not awaited, so failures never reach the caller, and
            // nothing is sent if the service is not yet verified.
            _ = _asyncClientPipe?.SendDataCommand((CommandTypes)DiagnosisCommand.SetConnection,
                PayloadTypes.CONNECTION_DTO,
                dto);
        }

        /// <summary>
        /// Retrieves the public IP address by sending a command through the client pipe.
        /// </summary>
        /// <remarks>This method does not return the actual public IP address directly; instead, it triggers
        /// an asynchronous process that results in the retrieved public IP being received through a separate callback
        /// or event mechanism.</remarks>
        /// <returns>A task that represents the asynchronous operation of requesting the public IP address. The task completes
        /// when the request has been sent.</returns>
        public Task GetPublicIP()
        {
            // Only sends the request; the public address comes back later through a pipe command
            // and SetDiagnosisResult.
            _ = _asyncClientPipe?.SendPipeCommand((CommandTypes)DiagnosisCommand.GetPublicIP, 
                PayloadTypes.STRING, 
                string.Empty);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Requests server connectivity information from the diagnosis handler via the client pipe.
        /// </summary>
        /// <remarks>The result of the request will be returned asynchronously, depending on the
        /// implementation.</remarks>
        public void GetServerConnectivity()
        {
            _ = _asyncClientPipe?.SendPipeCommand((CommandTypes)DiagnosisCommand.GetServerConnectivity, 
                PayloadTypes.STRING, 
                string.Empty);
        }

        /// <summary>
        /// Get VPN connectivity and write error messages
        /// </summary>
        /// <param name="errorMessages">Error messages list from client</param>
        public void GetVPNConnectivity(List<string> errorMessages)
        {
            // The client's error messages travel as a string list so the service can include them
            // in the result.
            _ = _asyncClientPipe?.SendPipeCommand((CommandTypes)DiagnosisCommand.GetVPNConnectivity, 
                PayloadTypes.STRING, 
                errorMessages);
        }

        /// <summary>
        /// Writes a diagnostic report to the specified file path using the client pipe service.
        /// </summary>
        /// <remarks>The method does not block the calling thread and returns immediately after sending
        /// the write command. If the client pipe service is not available, the report will not be written.</remarks>
        /// <param name="path">The file system path where the diagnostic report will be saved.</param>
        public void WriteReport(string path)
        {
            // The path is remembered here as well as being sent as the payload.
            _path = path;
            _ = _asyncClientPipe?.SendPipeCommand((CommandTypes)DiagnosisCommand.WriteReport, 
                PayloadTypes.STRING, 
                path);
        }

        /// <summary>
        /// Retrieves diagnostic information for the specified connection.
        /// </summary>
        /// <remarks>This method returns a new <see cref="DiagnosisResult"/> instance and does not
        /// perform any actual diagnosis. All properties of the result will be set to their default values.</remarks>
        /// <param name="connection">The connection for which to obtain diagnostic data.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a <see cref="DiagnosisResult"/>
        /// object with diagnostic information for the specified connection.</returns>
        public Task<DiagnosisResult> GetDiagnosis(Connection connection)
        {
            // Diagnosis runs in the service; on the client this always returns an empty result.
            _logger?.LogInfo("GetDiagnosis is not supported for client operations.", string.Empty);
            return Task.FromResult(new DiagnosisResult());
        }

        /// <summary>
        ///  Sets the diagnosis result for the current operation.
        ///  This method triggers the DiagnosisResultEvent with the provided diagnosis
        ///  result.
        /// </summary>
        /// <param name="diagnosisResult">The diagnosis result to set.</param>
        public void SetDiagnosisResult(DiagnosisResult diagnosisResult)
        {
            // Called when the service's reply arrives; subscribers are raised on whatever thread
            // makes this call.
            DiagnosisResultEvent?.Invoke(this, diagnosisResult);
        }
    }
}
