/*
 * Extension helpers for the update pipeline: hashing files, checking URL schemes, stamping
 * requests with device and version headers, and probing a server's TLS certificate. The two probe
 * methods share one certificate callback and send a single GET only so the TLS handshake runs. A
 * rejected certificate surfaces as an exception from GetAsync, and the response itself is
 * discarded. ValidateUrlCertificatesAsync goes through AddRequiredHeaders, while the changelog
 * probe sends no extra headers. Both hashing helpers catch every exception and return an empty
 * string, so callers see empty as the failure result.
 */
using Solvelia.AutoUpdater.Core.Models;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Solvelia.AutoUpdater.Core.Extensions
{
    internal static class ValidationExtension
    {
        /// <summary>
        /// Accepts a server certificate only if its own chain check via Verify passes and the
        /// platform reported no SSL policy errors; a missing certificate fails the first test.
        /// </summary>
        private static bool ServerCertificateValidationCallback(
            HttpRequestMessage request,
            X509Certificate2? certificate,
            X509Chain? chain,
            SslPolicyErrors sslPolicyErrors)
        {
            if (certificate?.Verify() != true)
            {
                return false;
            }
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        internal static string CalculateSHA256Checksum(this string filePath)
        {
            try
            {
                using var sha256 = SHA256.Create();
                using var stream = File.OpenRead(filePath);
                // BitConverter gives uppercase byte pairs joined by dashes, e.g. bytes AB 01
                // become "AB-01", then "AB01"; this SHA-256 form stays uppercase.
                return BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", "");
            }
            catch (Exception)
            {
                // Missing, locked or unreadable files yield an empty string instead of an
                // exception.
                return string.Empty;
            }
        }

        internal static string CalculateSHA1Checksum(this string filePath)
        {
            try
            {
                using var sha1 = SHA1.Create();
                using var stream = File.OpenRead(filePath);
                // Same hex form as the SHA-256 helper but lowercased, e.g. "AB-01" becomes "ab01",
                // so the two helpers never produce the same letter case.
                return BitConverter.ToString(sha1.ComputeHash(stream)).Replace("-", "").ToLower();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true for an absolute HTTPS URL, or for an HTTP one when isHttpAllowed is set;
        /// every other input, including relative or unparsable strings, throws rather than
        /// returning false.
        /// </summary>
        internal static bool ValidateUrl(this string urlString, bool isHttpAllowed)
        {
            if (Uri.TryCreate(urlString, UriKind.Absolute, out Uri? uri))
            {
                // && binds tighter than ||, so HTTPS passes whatever the flag is, and HTTP passes
                // only with the flag.
                if (isHttpAllowed && uri.Scheme == Uri.UriSchemeHttp ||
                    uri.Scheme == Uri.UriSchemeHttps)
                {
                    return true;
                }
            }

            throw new InvalidOperationException("Invalid URL, only HTTPS requests are allowed.");
        }

        /// <summary>
        /// Adds to DefaultRequestHeaders, so the headers go on every later request from this
        /// client; the license header is skipped when LicenseId is null or empty, the other three
        /// are always added. Returns the same client for chaining.
        /// </summary>
        internal static HttpClient AddRequiredHeaders(this HttpClient httpClient, InstalledAppContext installedAppContext)
        {
            if (!string.IsNullOrEmpty(installedAppContext.LicenseId))
            {
                httpClient.DefaultRequestHeaders.Add("X-SP-License-UUID", installedAppContext.LicenseId);
            }

            httpClient.DefaultRequestHeaders.Add("X-SP-Device-UUID", installedAppContext.AppGuid);
            httpClient.DefaultRequestHeaders.Add("de.solvelia.firmware.cur", installedAppContext.Version);
            httpClient.DefaultRequestHeaders.Add("de.solvelia.arch", installedAppContext.Architecture);

            return httpClient;
        }

        internal static async Task ValidateUrlCertificatesAsync(this string url, bool httpIsAllowed, InstalledAppContext installedAppContext , CancellationToken cancellationToken)
        {
            // When plain HTTP is allowed, no request is sent and no certificate is checked.
            if (httpIsAllowed)
            {
                return;
            }

            using var httpClientHandler = new HttpClientHandler();

            // If certificate validation is enforced, set further options.
            httpClientHandler.ServerCertificateCustomValidationCallback = ServerCertificateValidationCallback;

            using var httpClient = new HttpClient(httpClientHandler).AddRequiredHeaders(installedAppContext);

            // The response is only disposed, and its status code is never read, so only connection
            // or certificate failures and cancellation make this method fail.
            using var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
          
        }

        internal static async Task ValidateChangelogUrl(this string url, bool httpIsAllowed, CancellationToken cancellationToken)
        {
            if (httpIsAllowed)
            {
                return;
            }

            using var httpClientHandler = new HttpClientHandler();

            // If certificate validation is enforced, set further options.
            httpClientHandler.ServerCertificateCustomValidationCallback = ServerCertificateValidationCallback;

            using var httpClient = new HttpClient(httpClientHandler);

            using var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        }
    }
}
