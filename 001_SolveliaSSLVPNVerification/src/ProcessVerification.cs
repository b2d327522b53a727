/*
 * Checks that the process at the other end of a named pipe is signed with the same certificate as
 * the running process. Each public method gets the peer Process from IpcService and passes it to
 * Verify. Verify finds both executables by image path, checks each file's signature with
 * FileSignature, and compares the subject, issuer and serial number of the two signing
 * certificates. A failed lookup or a mismatch throws. The client-side method turns every exception
 * into a logged false, while the server-side method lets exceptions reach its caller.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Verification.IPC;
using Solvelia.SSLVPN.Win32.WinTrust;

namespace Solvelia.SSLVPN.Verification;

[SupportedOSPlatform("Windows")]
internal class ProcessVerification : IVerification
{
    #region Constructors

    public ProcessVerification(ILogger logger)
    {
        // Only VerifyElevatedProcess writes to this logger.
        this._logger = logger;
    }

    #endregion

    #region IVerification-Interface-Implementation

    /// <inheritdoc />
    public bool VerifyElevatedProcess(NamedPipeClientStream namedPipeClientStream)
    {
        try
        {
            var serverProcess = new IpcService().GetNamedPipeServerProcess(namedPipeClientStream);
            this._logger.LogInformation("Server process id = {id}", serverProcess.Id);
            return Verify(serverProcess);
        }
        catch (Win32Exception wex)
        {
            // Native code 5 is the Win32 access-denied error, which OpenProcess can raise. Only
            // the code is logged here, not the message.
            if (wex.NativeErrorCode == 5)
            {
                // Access denied
                this._logger.LogError("System error occured, code: '{code}'", wex.NativeErrorCode);
                return false;
            }
            
            this._logger.LogError("Error occured, exception: '{ex}'", wex.Message);
            return false;
        }
        catch (Exception ex)
        {
            this._logger.LogError("Error occured, exception: '{ex}'", ex.Message);
            return false;
        }
    }

    /// <inheritdoc />
    public bool VerifyConnectingClientProcess(NamedPipeServerStream namedPipeServerStream)
    {
        // Nothing in this method is caught. A null stream, a failed process lookup or a
        // certificate mismatch all reach the caller as exceptions.
        if (namedPipeServerStream == null)
            throw new InvalidOperationException($"{nameof(NamedPipeServerStream)} is (null).");

        var clientProcess = new IpcService().GetNamedPipeClientProcess(namedPipeServerStream);
        return Verify(clientProcess);
    }

    #endregion

    #region Local-Helper

    /// <summary>
    /// This is the limited query access right, which is enough for QueryFullProcessImageName.
    /// </summary>
    private const uint ProcessQueryLimitedInformation = 0x1000;

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern nint OpenProcess(uint desiredAccess, bool inheritHandle, int processId);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool CloseHandle(nint handle);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool QueryFullProcessImageName(nint process, uint flags, [Out] char[] exeName, ref uint size);

    private static void VerifyFileSignature(string fileName)
    {
        var result = FileSignature.Verify(fileName);
        // Any nonzero status counts as a failure and is printed as eight hex digits, so 5 appears
        // as 0x00000005.
        if (result != 0)
            throw new InvalidOperationException($"Signature of '{fileName}' is not valid (0x{result:X8}).");
    }

    private static string GetProcessImagePath(Process process)
    {
        var handle = OpenProcess(ProcessQueryLimitedInformation, false, process.Id);
        if (handle == 0)
            throw new Win32Exception(Marshal.GetLastWin32Error());

        try
        {
            // On input, size holds the buffer capacity. On success it holds the number of
            // characters written without the terminator, so the string is cut there. Flags 0 asks
            // for a Win32-style path.
            var buffer = new char[32768];
            var size = (uint)buffer.Length;
            if (!QueryFullProcessImageName(handle, 0, buffer, ref size))
                throw new Win32Exception(Marshal.GetLastWin32Error());

            return new string(buffer, 0, (int)size);
        }
        finally
        {
            // This runs even when the query throws, so the process handle is never left open.
            CloseHandle(handle);
        }
    }

    private static X509Certificate2 GetProcessCertificate(Process process)
    {
        var fileName = GetProcessImagePath(process);
        if (string.IsNullOrEmpty(fileName))
        {
            throw new InvalidOperationException("Failen get main modul.");
        }
        
        // The signature is checked before the certificate is read, so a file whose signature is
        // rejected throws before any certificate comparison.
        VerifyFileSignature(fileName);
        var cert = X509Certificate.CreateFromSignedFile(fileName);
        return new X509Certificate2(cert);
    }

    private static X509Certificate2 GetCurrentProcessCertificate()
    {
        return GetProcessCertificate(Process.GetCurrentProcess() ?? throw new InvalidOperationException("Failen get current process."));
    }

    /// <summary>
    /// This returns true or throws, and never returns false. The current process's own certificate
    /// is the reference. All three fields must match by plain string equality, so a certificate
    /// reissued with a new serial number fails.
    /// </summary>
    private static bool Verify(Process process)
    {
        var currentVerification = GetCurrentProcessCertificate();
        var serverVerification = GetProcessCertificate(process);

        if (!currentVerification.Subject.Equals(serverVerification.Subject))
            throw new InvalidOperationException("Subject doesn't match.");

        if (!currentVerification.Issuer.Equals(serverVerification.Issuer))
            throw new InvalidOperationException("Issuer doesn't match.");

        if (!currentVerification.SerialNumber.Equals(serverVerification.SerialNumber))
            throw new InvalidOperationException("SerialNumber doesn't match.");

        return true;
    }

    #endregion

    #region Variables

    private readonly ILogger _logger;

    #endregion
}
