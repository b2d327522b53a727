/*
 * Downloads an installer over TLS 1.2 into a fresh temp folder and accepts it only after checking
 * its Authenticode signature and Microsoft issuer. It also deletes the file afterwards. Download
 * sets the static FilePath, and the same path is later read by the installer step and by
 * CleanupFiles. Because of this shared state, only one download can be in flight at a time.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Prereq.Common;
using Solvelia.SSLVPN.Win32.WinTrust;

namespace Solvelia.SSLVPN.Prereq.Downloadings
{
    public static class FileDownloader
    {
        /// <summary>
        /// InitTempPath sets this path, DownloadFileAsync writes to it, and Program and
        /// CleanupFiles read it. It stays empty until Download runs.
        /// </summary>
        public static string FilePath { get; set; } = string.Empty;
        /// <summary>
        /// The value is in minutes and is turned into a cancellation deadline in DownloadFileAsync.
        /// </summary>
        private const int DOWNLOAD_TIMEOUT = 10;

        private static void InitTempPath(string fileName)
        {
            try
            {
                // A new GUID folder for each call means the fixed file name cannot collide with an
                // earlier file. The "B" format wraps the GUID in braces.
                var tempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("B"));
                Directory.CreateDirectory(tempDirectory);
                FilePath = Path.Combine(tempDirectory, fileName);
            }
            catch(Exception ex)
            {
                // An empty path makes the later File.WriteAllBytes throw, which Download catches
                // and reports as a failed download.
                FilePath = string.Empty;
                SPLogger.LogException(ex);
            }
        }

        /// <summary>
        /// A null certificate gives null from the ?. call, which ?? turns into true, so the
        /// connection is rejected. Otherwise the server certificate's own chain must verify and the
        /// platform must report no policy errors, such as a host name mismatch.
        /// </summary>
        private static bool ServerCertificateValidationCallback(HttpRequestMessage request, X509Certificate2 certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            if(!certificate?.Verify() ?? true)
            {
                return false;
            }

            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Returns true only when the file's signature is intact, the Authenticode signer chain
        /// verifies and the issuer names Microsoft Corporation as organisation; any exception
        /// counts as failure.
        /// </summary>
        private static bool CheckFileCertificate(string path)
        {
            try
            {
                SPLogger.LogInfo($"Verifying downloaded file path = '{path}'");

                // CreateFromSignedFile reads the signer certificate from the file's Authenticode
                // signature. An unsigned file throws here and ends in the catch as a failure.
                X509Certificate2 cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(path));
                if (cert is null)
                {
                    SPLogger.LogError($"Failed get zertifiacte from file, path = '{path}'");
                    return false;
                }

                var result = cert.Verify();
                SPLogger.LogInfo($"Verified = '{result}'");
                SPLogger.LogInfo($"Archived = '{cert.Archived}'");
                SPLogger.LogInfo($"Issuer = '{cert.Issuer}'");
                SPLogger.LogInfo($"SerialNumber = '{cert.SerialNumber}'");
                SPLogger.LogInfo($"Subject = '{cert.Subject}'");
                SPLogger.LogInfo($"SubjectName = '{cert.SubjectName}'");
                SPLogger.LogInfo($"Thumbprint = '{cert.Thumbprint}'");
                SPLogger.LogInfo($"Version = '{cert.Version}'");
                SPLogger.LogInfo($"SignatureAlgorithm = '{cert.SignatureAlgorithm.Value}'");

                if (!result)
                {
                    SPLogger.LogError("Chain varification failed");
                    return false;
                }

                // The embedded certificate says nothing of the file's bytes; this checks that the
                // signature still covers them.
                if (FileSignature.Verify(path) != 0)
                {
                    SPLogger.LogError("File signature verification failed");
                    return false;
                }

                if(!cert.Issuer.Contains("O=Microsoft Corporation"))
                {
                    SPLogger.LogError("Issuer doesn't contains Microsoft");
                    return false;
                }

                return true;
            }
            catch(Exception ex)
            {
                SPLogger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// The whole body is buffered in memory and then written to FilePath, so InitTempPath must
        /// run first. The fileName argument is only logged.
        /// </summary>
        private static async Task<bool> DownloadFileAsync(string fileName, string downloadUrl)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            // The token goes to GetAsync, which by default buffers the full response before
            // returning, so the deadline covers the transfer as well as the connection.
            cancellationTokenSource.CancelAfter(System.TimeSpan.FromMinutes(DOWNLOAD_TIMEOUT));
            SPLogger.LogInfo($"Start dowload fileName = '{fileName}' from url = '{downloadUrl}'");
            SPLogger.LogInfo($"Download will be canceled after '{DOWNLOAD_TIMEOUT}' minutes");

            using (var handler = new HttpClientHandler())
            {
                // Only TLS 1.2 is allowed, so a server that offers no TLS 1.2 fails the handshake.
                handler.SslProtocols = SslProtocols.Tls12;
                SPLogger.LogInfo($"HttpClientHandler is using following SslProtocols = '{handler.SslProtocols}'");

                using (var client = new HttpClient(handler))
                {
                    SPLogger.LogInfo("Set ServerCertificateCustomValidationCallback for HttpClient");
                    // Handler settings must be in place before the first request is sent, which is
                    // why this comes before GetAsync.
                    handler.ServerCertificateCustomValidationCallback = ServerCertificateValidationCallback;
                    
                    HttpResponseMessage response = await client.GetAsync(downloadUrl, cancellationTokenSource.Token);
                    // A non-success status throws HttpRequestException. Download sees it wrapped
                    // in an AggregateException through .Result.
                    response.EnsureSuccessStatusCode();

                    byte[] fileBytes = await response.Content.ReadAsByteArrayAsync();
                    File.WriteAllBytes(FilePath, fileBytes);
                }
            }

            SPLogger.LogInfo("Download completed successfully");
            
            // Verification runs on the file already on disk, so a rejected file stays there until
            // CleanupFiles removes it.
            if (!CheckFileCertificate(FilePath))
            {
                SPLogger.LogError("Failed verify downloaded file");
                return false;
            }

            return true;
        }

        /// <summary>
        /// This blocks on the async download through .Result. Every exception, including a failed
        /// status or a timeout, is logged and turned into false.
        /// </summary>
        public static bool Download(string fileName, string downloadUrl)
        {
            try
            {
                InitTempPath(fileName);
                SPLogger.LogInfo($"FilePath is '{FilePath}'");

                return DownloadFileAsync(fileName, downloadUrl).Result;
            }
            catch (Exception ex)
            {
                SPLogger.LogException(ex);
            }

            return false;
        }

        public static void CleanupFiles()
        {
            try
            {
                // With an empty or missing path, File.Exists is false and nothing is deleted.
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                    SPLogger.LogInfo($"Cleanup completed successfully");
                }
            }
            catch(Exception ex)
            {
                SPLogger.LogError($"File cleanup failed, FilePath = '{FilePath}'");
                SPLogger.LogException(ex);
            }
        }
    }
}
