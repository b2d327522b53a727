/*
 * Pulls a server status message header out of an HTTP response and turns it into error text,
 * falling back to the exception message when the header is absent or yields nothing.
 */
using System.Net.Http.Headers;
using System.Text;

namespace Solvelia.AutoUpdater.Core.Extensions
{
    public static class HttpResponseExtension
    {
        private static string Iterate(IEnumerable<string>? headers)
        {
            if (headers == null)
            {
                return string.Empty;
            }

            try
            {
                var builder = new StringBuilder();

                foreach (var header in headers)
                {
                    // Each value ends with a newline, so the values "a" and "b" give "a\nb\n".
                    builder.Append($"{header}\n");
                }

                return builder.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static string ConvertHeaderValueToString(this IEnumerable<string>? headers, Exception exception)
        {
            if (headers == null)
            {
                return exception.Message;
            }

            var header = Iterate(headers);

            return string.IsNullOrEmpty(header) ? exception.Message : header;
        }

        public static IEnumerable<string>? GetHeaderValues(this HttpHeaders headers)
        {
            // TryGetValues leaves values null when the header is missing, and
            // ConvertHeaderValueToString then uses the exception message.
            headers.TryGetValues("sp-server-status-message", out IEnumerable<string>? values);
            return values;
        }
    }
}
