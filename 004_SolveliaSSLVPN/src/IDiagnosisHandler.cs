/*
 * Interface for running connection diagnostics: Initialize takes a Connection, the Get methods run
 * single checks or a full diagnosis, DiagnosisResultEvent carries results, and WriteReport writes
 * to a given path.
 */
using Solvelia.SSLVPN.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN
{
    public interface IDiagnosisHandler
    {
        event EventHandler<DiagnosisResult> DiagnosisResultEvent;

        void Initialize(Connection connection);
        void WriteReport(string path);
        Task GetPublicIP();
        void GetServerConnectivity();
        void GetVPNConnectivity(List<string> errorMessages);
        Task<DiagnosisResult> GetDiagnosis(Connection connection);
        void SetDiagnosisResult(DiagnosisResult diagnosisResult);
    }
}
