/*
 * Exports saved VPN connections to files the user picks in Windows dialogs, and writes log entries
 * to a text file. The public async methods decide between the OpenVPN and WireGuard formats from
 * each connection's ImportType string. The private writers fill one shared nullable byte buffer,
 * passed by ref, through the DTO's export methods and write it raw with a BinaryWriter. A
 * cancelled dialog yields an empty path, which the writers turn into a TaskCanceledException. The
 * public methods catch it, log it and return false, and their finally blocks always wipe the
 * buffer with DataWiper.
 */
using Microsoft.Win32;

using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Utilities;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Core.Local
{
    internal class ExportData : IExportData
    {
        /// <summary>
        /// Records the outcome of each export. ExportLog calls it without awaiting because that
        /// method is synchronous.
        /// </summary>
        private readonly IClientLogger _logProvider;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logProvider"></param>
        public ExportData(IClientLogger logProvider)
        {
            _logProvider = logProvider;
        }

        /// <summary>
        /// Returns ValueTask but runs synchronously, because a method with a ref parameter cannot
        /// be async. The file is written and closed before the completed task is returned. The save
        /// dialog opens on the Desktop with the connection name as the file name and no timestamp.
        /// </summary>
        private ValueTask WriteConnectionBytes(bool isOvpn, ConnectionSafeDTO connectionSafeDTO, ref byte[]? writingBytes)
        {
            string exportPath = SaveFileDialog(
                "Export Connection",
                (isOvpn)
                    ? "OpenVPN Config (*.ovpn) |*.ovpn; |All files (*.*)|*.*"
                    : "Wireguard Config (*.conf *.ini *cfg) |*.conf; *.ini; *cfg |All files (*.*)|*.*",
                Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                connectionSafeDTO.Name,
                (isOvpn)
                    ? ".ovpn"
                    : ".conf",
                false
            );

            // Throwing here, before the buffer is filled, means a cancelled dialog produces no
            // config bytes in memory and is reported as a failed export.
            if (string.IsNullOrEmpty(exportPath))
            {
                throw new TaskCanceledException("Export path is empty");
            }

            if (isOvpn)
            {
                connectionSafeDTO.GetSslVpnExportBytes(ref writingBytes);
            }
            else
            {
                connectionSafeDTO.GetWgExportBytes(ref writingBytes);
            }

            // FileMode.Create replaces the contents of any existing file at the chosen path.
            using (FileStream fs = new FileStream(exportPath, FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    // BinaryWriter.Write(byte[]) writes the bytes with no length prefix, so the
                    // file holds exactly the config text. A null buffer produces an empty file
                    // rather than an exception.
                    bw.Write(writingBytes ?? Array.Empty<byte>());

                    return ValueTask.CompletedTask;
                }
            }
        }

        private ValueTask MultiWriteConnectionBytes(bool isOvpn, List<ConnectionSafeDTO> connectionSafeDTOs, ref byte[]? writingBytes, bool seperatedFiles)
        {
            // Both modes write into a single folder chosen once, which starts in Documents.
            string exportPath = ChooseDirectory();

            if (string.IsNullOrEmpty(exportPath))
            {
                throw new TaskCanceledException("Export path is empty");
            }

            if (seperatedFiles)
            {
                // The callee also completes synchronously, so every file is written by the time
                // this line returns.
                ExportSepereted(exportPath, connectionSafeDTOs, isOvpn, ref writingBytes);
            }
            else
            {
                byte[]? allBytes = null;
                // The combined file is named after the first connection. For example, a first
                // connection named Office with OpenVPN type gives Office.ovpn in the chosen
                // folder.
                ExportTogether(Path.Combine(exportPath, $"{connectionSafeDTOs.First().Name}{(isOvpn ? ".ovpn" : ".conf")}"), connectionSafeDTOs, isOvpn, ref writingBytes, ref allBytes);
            }

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Each connection gets its own file, whose extension and format come from that
        /// connection's ImportType. For example, basePath C:\Exports with a WireGuard connection
        /// named Home gives C:\Exports\Home.conf. The same buffer is overwritten for every
        /// connection. Two connections with the same name write to one path, so the later one
        /// replaces the earlier.
        /// </summary>
        private ValueTask ExportSepereted(string basePath, List<ConnectionSafeDTO> connectionSafeDTOs, bool isOvpn, ref byte[]? writingBytes)
        {
            string exportPath = string.Empty;

            foreach (ConnectionSafeDTO connection in connectionSafeDTOs)
            {
                // Enum.Parse throws ArgumentException for an unrecognised type string. Files
                // written before that connection stay on disk, and the caller logs the failure.
                if (Enum.Parse<ImportTypeEnum>(connection.ImportType) == ImportTypeEnum.Ovpn)
                {
                    exportPath = $@"{basePath}\{connection.Name}.ovpn";
                    connection.GetSslVpnExportBytes(ref writingBytes);
                }
                else
                {
                    exportPath = $@"{basePath}\{connection.Name}.conf";
                    connection.GetWgExportBytes(ref writingBytes);
                }

                using (FileStream fs = new FileStream(exportPath, FileMode.Create, FileAccess.Write))
                {
                    using (BinaryWriter bw = new BinaryWriter(fs))
                    {
                        bw.Write(writingBytes ?? Array.Empty<byte>());
                    }
                }
            }

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Writes every connection into one file in the format chosen by isOvpn and puts a
        /// separator only between entries. For three connections the file reads config1, separator,
        /// config2, separator, config3.
        /// </summary>
        private ValueTask ExportTogether(string exportPath, List<ConnectionSafeDTO> connectionSafeDTOs, bool isOvpn, ref byte[]? writingBytes, ref byte[]? allBytes)
        {
            using (FileStream fs = new FileStream(exportPath, FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    for (int i = 0; i < connectionSafeDTOs.Count; i++)
                    {
                        if (isOvpn)
                        {
                            connectionSafeDTOs[i].GetSslVpnExportBytes(ref writingBytes);
                        }
                        else
                        {
                            connectionSafeDTOs[i].GetWgExportBytes(ref writingBytes);
                        }

                        bw.Write(writingBytes ?? Array.Empty<byte>());

                        // Skipping the last index keeps the file from ending with a dangling
                        // separator.
                        if (i != connectionSafeDTOs.Count - 1)
                        {
                            bw.Write(GetConnectionSeperator() ?? Array.Empty<byte>());
                        }
                    }

                    return ValueTask.CompletedTask;
                }
            }
        }

        /// <summary>
        /// Builds a blank line, a marker line and another blank line using Environment.NewLine.
        /// Encoding.UTF8.GetBytes adds no byte order mark, so the separator embeds cleanly between
        /// configs.
        /// </summary>
        private byte[] GetConnectionSeperator()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine();
            sb.AppendLine("----||||----||||----||||----");
            sb.AppendLine();

            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        /// <summary>
        /// Export a connection to a file
        /// </summary>
        /// <param name="connectionSafeDTO"></param>
        /// <returns></returns>
        public async Task<bool> ExportConnectionAsync(ConnectionSafeDTO connectionSafeDTO)
        {
            // Declared outside the try so the finally block can wipe whatever the writer left in
            // it, whether the export succeeds or fails.
            byte[]? writingBytes = null;

            try
            {
                // An unparsable ImportType throws here and is reported as false like any other
                // failure.
                bool isOvpn = Enum.Parse<ImportTypeEnum>(connectionSafeDTO.ImportType) == ImportTypeEnum.Ovpn;
                await WriteConnectionBytes(isOvpn, connectionSafeDTO, ref writingBytes);

                await _logProvider.LogInfo($"Successfully exported data for '{connectionSafeDTO.Name}'", "");
                return true;
            }
            catch (Exception ex)
            {
                await _logProvider.LogError($"Something went wrong while exporting, exception: '{ex.Message}'", "");
                return false;
            }
            finally
            {
                DataWiper.ClearNullableByteArray(ref writingBytes);
            }
        }

        /// <summary>
        /// Export multiple connections to single or multiple files
        /// </summary>
        /// <param name="connectionSafeDTOs"></param>
        /// <param name="seperatedFiles"></param>
        /// <returns></returns>
        public async Task<bool> MultiExportConnectionAsync(List<ConnectionSafeDTO> connectionSafeDTOs, bool seperatedFiles)
        {
            byte[]? writingBytes = null;
            // First() runs outside the try. An empty list therefore throws
            // InvalidOperationException to the caller instead of returning false, so callers must
            // pass at least one connection.
            ConnectionSafeDTO firstConnection = connectionSafeDTOs.First();

            try
            {
                // The first connection's type decides the format of the combined file only.
                // Separated exports re-read each connection's own type.
                bool isOvpn = Enum.Parse<ImportTypeEnum>(firstConnection.ImportType) == ImportTypeEnum.Ovpn;
                await MultiWriteConnectionBytes(isOvpn, connectionSafeDTOs, ref writingBytes, seperatedFiles);

                await _logProvider.LogInfo($"Successfully exported data for '{connectionSafeDTOs.Count}' connections", "");
                return true;
            }
            catch (Exception ex)
            {
                await _logProvider.LogError($"Something went wrong while exporting multiple connections, exception: '{ex.Message}'", "");
                return false;
            }
            finally
            {
                DataWiper.ClearNullableByteArray(ref writingBytes);
            }
        }

        /// <summary>
        /// Open file dialog to save file
        /// </summary>
        /// <param name="title"></param>
        /// <param name="filter"></param>
        /// <param name="directory"></param>
        /// <param name="fileName"></param>
        /// <param name="extension"></param>
        /// <param name="addTimeStamp"></param>
        /// <returns></returns>
        public string SaveFileDialog(string title, string filter, string directory, string fileName, string extension = ".txt", bool addTimeStamp = true)
        {
            // Appends the current UTC date in year, month and day order to the suggested name. The
            // connection export passes false, so its default name stays the bare connection name.
            if (addTimeStamp)
            {
                fileName += $"_{DateTime.UtcNow.Date:yyyy/MM/dd}";
            }

            SaveFileDialog saveFile = new SaveFileDialog
            {
                Title = title,
                Filter = filter,
                InitialDirectory = directory,
                DefaultExt = extension,
                FileName = fileName
            };

            // ShowDialog returns a nullable bool. Only an explicit true counts, so Cancel or
            // closing the window yields an empty string, which callers treat as cancellation.
            if (saveFile.ShowDialog() == true)
            {
                return saveFile.FileName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Open folder dialog to save file
        /// </summary>
        /// <returns></returns>
        public string ChooseDirectory()
        {
            // Opens in Documents and allows one folder. Returns an empty string when the user does
            // not confirm.
            OpenFolderDialog folderDialog = new OpenFolderDialog
            {
                Title = "Ordner wählenUndSo",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                Multiselect = false,
            };

            if (folderDialog.ShowDialog() == true)
            {
                return folderDialog.FolderName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Export a log file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="logDataList"></param>
        /// <returns></returns>
        public string ExportLog(string path, IEnumerable<LogDTO> logDataList)
        {
            // Returns an empty string on success or the exception message on failure, so callers
            // test for emptiness rather than catching. Each entry becomes one line via AsString.
            try
            {
                using (StreamWriter sw = new StreamWriter(path))
                {
                    foreach (LogDTO log in logDataList)
                    {
                        string logString = log.AsString();
                        sw.WriteLine(logString);
                        sw.Flush();
                    }

                    sw.Dispose();

                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                // The error log task is discarded because this method is synchronous. The message
                // still reaches the caller through the return value.
                _ = _logProvider.LogError(ex.Message, "");
                return ex.Message;
            }
        }
    }
}
