/*
 * Checks that a process is the genuine VPN client, and finds the process on the other end of a
 * named pipe. GetConnectedClientProcessId asks the kernel wrapper for the pipe client's process
 * id. ValidatedConnectedProcess compares the signing certificate of a process's main module with
 * the certificate of the installed client executable. Every failure is turned into null, false or
 * -1 rather than an exception.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO.Pipes;
using System.Security.Cryptography.X509Certificates;
using Solvelia.SSLVPN.Win32.Kernel;
using Solvelia.SSLVPN.Win32.WinTrust;
using Microsoft.Extensions.Logging;
using System.Runtime.Versioning;
using System.IO;

namespace Solvelia.SSLVPN.Extensions
{
    /// <summary>
    /// This class contains extensions methods for retrieving information about processes running on the system.
    /// </summary>
    [SupportedOSPlatform("Windows")]
    public static class ProcessExtension
	{
        /// <summary>
        /// Reads the signer certificate embedded in the process's main module file. Returns null
        /// when there is no path, or when the file is unsigned or unreadable. CreateFromSignedFile
        /// only extracts the certificate and does not check the signature or chain.
        /// </summary>
        public static X509Certificate2? GetProcessCertificate(this Process process)
        {
            var processModulName = process?.MainModule?.FileName;

            if (string.IsNullOrEmpty(processModulName))
            {
                return null;
            }
            

            try
            {
                X509Certificate processCertificate = X509Certificate.CreateFromSignedFile(processModulName);
                return new X509Certificate2(processCertificate);
            }
            catch
            {
                return null;
            }
        }

        private static bool VerifyFileSignature(string filePath)
        {
            try
            {
                // A result of zero counts as a valid signature. Any other result or any exception
                // counts as invalid.
                return FileSignature.Verify(filePath) == 0;
            }
            catch
            {
                return false;
            }
        }

        private static X509Certificate2? GetModulCertificate()
        {
            try
            {
                // The reference certificate always comes from this fixed install path under
                // Program Files. A missing or unsigned file gives null.
                var currentClientModultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Solvelia VPN Client", "Solvelia VPN Client.exe");
                return new X509Certificate2(currentClientModultPath);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Process? GetClientProcess(this Process[] processes)
        {
            if (processes.Length == 0)
            {
                return null;
            }

            try
            {
                // The name must match exactly and case-sensitively, with ProcessName excluding the
                // ".exe" extension. If several processes match, the first in array order wins. No
                // match makes First throw, which is caught and gives null.
                return processes.Where(process => process.ProcessName.Equals("Solvelia VPN Client")).First();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, which is logged and gives false.
        /// The process must have a certificate and a verified file signature. Its subject, issuer
        /// and serial number must each equal the installed client's, so issuer plus serial pins the
        /// very same certificate.
        /// </summary>
        public static bool ValidatedConnectedProcess(this Process connectedClientProcess, ILogger? systemLogger = null)
        {
            X509Certificate2? clientCertificate = GetModulCertificate();

            if (clientCertificate == null)
            {
                systemLogger?.LogError("Didn't find main module certificate");
                return false;
            }

            X509Certificate2? processCertificate = connectedClientProcess.GetProcessCertificate();
            if (processCertificate == null)
            {
                systemLogger?.LogError("No digital signature found for the specified process");
                return false;
            }

            var connectedModulName = connectedClientProcess.MainModule?.FileName;
            if (string.IsNullOrEmpty(connectedModulName) || !VerifyFileSignature(connectedModulName))
            {
                systemLogger?.LogError("Connected process couldn't be verified, invalid signature");
                return false;
            }

            if (!clientCertificate.Subject.Equals(processCertificate.Subject))
            {
                systemLogger?.LogError("Connected process couldn't be verified, invalid subject");
                return false;
            }

            if (!clientCertificate.Issuer.Equals(processCertificate.Issuer))
            {
                systemLogger?.LogError("Connected process couldn't be verified, invalid issuer");
                return false;
            }

            if (!clientCertificate.SerialNumber.Equals(processCertificate.SerialNumber))
            {
                systemLogger?.LogError("Connected process couldn't be verified, invalid serialnumber");
                return false;
            }

            return true;
        }

        public static int GetConnectedClientProcessId(this NamedPipeServerStream pipeServer, ILogger? systemLogger = null)
        {
            if (pipeServer == null)
            {
                systemLogger?.LogError("Sync pipe was not created");
                return -1;
            }

            // The raw handle is only passed to the kernel call below.
            nint handle = pipeServer.SafePipeHandle.DangerousGetHandle();
            IKernel kernel = KernelFactory.Create();
            try
            {
                kernel.GetNamedPipeClientProcessId(handle, out uint processId);
                // The unsigned id is cast to int so that -1 can serve as the failure value.
                return (int)processId;

            }
            catch (Exception ex)
            {
                systemLogger?.LogError("{ex}", ex.Message);
                return -1;
            }
        }
    }
}
