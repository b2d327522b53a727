using System;
using System.Diagnostics;
using System.Linq;
using System.IO.Pipes;
using System.Security.Cryptography.X509Certificates;
using Solvelia.SSLVPN.Win32.Kernel;
using Microsoft.Extensions.Logging;
using System.Runtime.Versioning;
using System.IO;
using System.Runtime.InteropServices;

namespace Solvelia.SSLVPN.Extensions
{
    /// <summary>
    /// This class contains extensions methods for retrieving information about processes running on the system.
    /// </summary>
    [SupportedOSPlatform("Windows")]
    public static class ProcessExtension
	{
        /// <summary>
        /// Reads the signer certificate of the process's main executable. Returns null when the
        /// path is unavailable or the file is unsigned.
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

        /// <summary>
        /// Mirrors the native WINTRUST_FILE_INFO. Field order and sizes must match, because
        /// cbStruct passes the managed size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustFileInfo
        {
            public uint cbStruct;
            public IntPtr pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Mirrors the native WINTRUST_DATA. Zeroed fields mean no revocation check and no state
        /// handling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }

        /// <summary>
        /// WINTRUST_ACTION_GENERIC_VERIFY_V2, the Authenticode verification policy.
        /// </summary>
        private static readonly Guid WinTrustActionGenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        [DllImport("wintrust.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, IntPtr pWVTData);

        private static bool VerifyFileSignature(string filePath)
        {
            IntPtr pathPtr = Marshal.StringToHGlobalUni(filePath);
            IntPtr fileInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf<WinTrustFileInfo>());
            IntPtr dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf<WinTrustData>());
            try
            {
                var fileInfo = new WinTrustFileInfo { cbStruct = (uint)Marshal.SizeOf<WinTrustFileInfo>(), pcwszFilePath = pathPtr };
                Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);
                // dwUIChoice 2 is WTD_UI_NONE, so no dialog is shown. dwUnionChoice 1 is
                // WTD_CHOICE_FILE, selecting pFile.
                var data = new WinTrustData { cbStruct = (uint)Marshal.SizeOf<WinTrustData>(), dwUIChoice = 2, dwUnionChoice = 1, pFile = fileInfoPtr };
                Marshal.StructureToPtr(data, dataPtr, false);
                // Only a zero result (trusted) counts as valid. Any error code or exception yields
                // false.
                return WinVerifyTrust(IntPtr.Zero, WinTrustActionGenericVerifyV2, dataPtr) == 0;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Freed in finally so the unmanaged buffers are released on every path.
                Marshal.FreeHGlobal(dataPtr);
                Marshal.FreeHGlobal(fileInfoPtr);
                Marshal.FreeHGlobal(pathPtr);
            }
        }

        /// <summary>
        /// Certificate of the installed client executable under Program Files, used as the
        /// reference. Null if the file is missing or unreadable.
        /// </summary>
        private static X509Certificate2? GetModulCertificate()
        {
            try
            {
                var currentClientModultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Solvelia VPN Client", "Solvelia VPN Client.exe");
                return new X509Certificate2(currentClientModultPath);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the first process whose name matches exactly. No match throws inside First and
        /// yields null.
        /// </summary>
        public static Process? GetClientProcess(this Process[] processes)
        {
            if (processes.Length == 0)
            {
                return null;
            }

            try
            {
                return processes.Where(process => process.ProcessName.Equals("Solvelia VPN Client")).First();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Order: reference certificate, process certificate, WinVerifyTrust on the file, then
        /// subject, issuer and serial number must equal the installed client's. Each failure logs
        /// and returns false.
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

        /// <summary>
        /// Returns the process id of the pipe's client, or -1 when the pipe is null or the lookup
        /// throws. The pipe must stay open during the call, because the raw handle is used without
        /// a reference.
        /// </summary>
        public static int GetConnectedClientProcessId(this NamedPipeServerStream pipeServer, ILogger? systemLogger = null)
        {
            if (pipeServer == null)
            {
                systemLogger?.LogError("Sync pipe was not created");
                return -1;
            }

            nint handle = pipeServer.SafePipeHandle.DangerousGetHandle();
            IKernel kernel = KernelFactory.Create();
            try
            {
                kernel.GetNamedPipeClientProcessId(handle, out uint processId);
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
