/*
 * Loads an RTF string into a RichTextBox by encoding it as UTF-8 into a memory stream.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Solvelia.SSLVPN.CustomBootstrapper.Extensions {
    internal static class RtbExtension {
        internal static void SetRtf (this RichTextBox rtb, string document) {
            using var ms = new MemoryStream(Encoding.UTF8.GetBytes(document)) {
                Position = 0
            };

            // Selecting everything first makes the load replace the old content instead of
            // inserting at the caret.
            rtb.SelectAll();
            rtb.Selection.Load(ms, DataFormats.Rtf);
        }
    }
}
