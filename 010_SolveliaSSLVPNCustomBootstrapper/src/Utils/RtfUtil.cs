/*
 * Extracts the plain text of an RTF string by loading it through a WPF FlowDocument's TextRange.
 * Null or empty input returns an empty string.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace Solvelia.SSLVPN.CustomBootstrapper.Utils
{
    public static class RtfUtil
    {
        public static string RtfToPlainText(string rtf)
        {
            if (string.IsNullOrEmpty(rtf))
            {
                return string.Empty;
            }

            var doc = new FlowDocument();
            var range = new TextRange(doc.ContentStart, doc.ContentEnd);

            // The RTF is encoded as UTF-8 bytes because TextRange.Load reads from a stream, and
            // the stream is disposed once the text has been read.
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(rtf)))
            {
                range.Load(ms, DataFormats.Rtf);
                return range.Text;
            }
        }
    }
}
