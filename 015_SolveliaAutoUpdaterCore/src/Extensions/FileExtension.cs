/*
 * Turns update listings into UpdateData, classifies files by extension, and wraps file reads and
 * deletes so that failures come back as null, an empty string or nothing instead of exceptions.
 * ConvertFromText reads a space-separated checksum listing from a file through IterateTxtFile,
 * while ConvertUpdateData parses JSON text instead.
 */
using Newtonsoft.Json;
using Solvelia.AutoUpdater.Core.Models;

namespace Solvelia.AutoUpdater.Core.Extensions
{
    public static class FileExtension
    {
        private static UpdateData? IterateTxtFile(StreamReader streamReader)
        {
            var files = new List<DownloadFile>();
            string? line;
            var count = 0;
            
            while ((line = streamReader.ReadLine()) != null)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    // Each non-empty line needs a checksum and a file name separated by spaces,
                    // e.g. "ab12 setup.exe" gives sum "ab12", name "setup.exe" and type Exe; a
                    // line with a single token makes lines[1] throw, which ConvertFromText turns
                    // into null.
                    var lines = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var sum = lines[0].Trim();
                    var fileName = lines[1].Trim();
                    // Every entry is tagged SHA1 whatever the listing holds.
                    var checksum = new Checksum(sum, "SHA1");
                    var type = GetFileType(lines[1]);
                    files.Add(new DownloadFile(checksum, type, fileName));
                    // Counts only the non-empty lines that were parsed.
                    count += 1;
                }
            }

            return new UpdateData(files, count);
        }

        internal static UpdateData? ConvertFromText(this string text)
        {
            try
            {
                // The argument is opened as a file path, not parsed as text; a missing or
                // unreadable file yields null.
                using var sr = new StreamReader(text);
                return IterateTxtFile(sr);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static FileType GetFileType(this string file)
        {
            FileType fileType;

            // Case-sensitive suffix checks tried in order, so "setup.EXE" and "data.json.bak" both
            // give None.
            if (file.EndsWith(".exe"))
            {
                fileType = FileType.Exe;
            }
            else if (file.EndsWith(".zip"))
            {
                fileType = FileType.Zip;
            }
            else if (file.EndsWith(".txt"))
            {
                fileType = FileType.Txt;
            }
            else if (file.EndsWith(".json"))
            {
                fileType = FileType.Json;
            }
            else
            {
                fileType = FileType.None;
            }

            return fileType;
        }

        public static UpdateData? ConvertUpdateData(this string jsonText)
        {
            try
            {
                return JsonConvert.DeserializeObject<UpdateData>(jsonText);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string ReadJsonData(this string jsonFile)
        {
            try
            {
                return File.ReadAllText(jsonFile);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static void DeleteFile(this string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception)
            {
                // ignore
            }
        }
    }
}
