/*
 * Console entry point that accepts exactly one architecture switch and downloads the matching
 * Visual C++ redistributable, which the downloader verifies before Program installs it. The
 * process then exits with an ERROR_CODE value. Every path leaves through Exit, which deletes the
 * downloaded file before ending the process.
 */
using System;
using Solvelia.SSLVPN.Prereq.Common;
using Solvelia.SSLVPN.Prereq.Downloadings;

namespace Solvelia.SSLVPN.Prereq
{
    class Program
    {
        /// <summary>
        /// Cleanup runs before the final log line. Before any download, FilePath is empty, so
        /// CleanupFiles does nothing.
        /// </summary>
        static void Exit(ERROR_CODE code)
        {
            FileDownloader.CleanupFiles();

            SPLogger.LogInfo($"Solvelia Prereq Installer completed with status code = '{(int)code}'");
            // Environment.Exit ends the process, so the return statements that follow each Exit
            // call are never reached.
            System.Environment.Exit((int)code);
        }

        static void Main(string[] args)
        {
            SPLogger.LogInfo($"Solvelia Prereq Installer started with following argument count = '{args.Length}'");

            if (args.Length > 1)
            {
                SPLogger.LogError("To many arguments where passed, exiting Solvelia Prereq Installer");
                Exit(ERROR_CODE.WRONG_ARGUMENTS_LENGTH);
                return;
            }

            // A missing argument, or one not starting with '/', exits with 102 without any error
            // line in the log.
            if(args.Length == 0 || !args[0].StartsWith("/"))
            {
                Exit(ERROR_CODE.WRONG_ARGUMENT);
                return;
            }

            ERROR_CODE result = ERROR_CODE.SUCCESS;
            string parameter = args[0];
            SPLogger.LogInfo($"Solvelia Prereq Installer started with following argument = '" + parameter + "'");

            bool downloadResult;
            // Matching is exact and case-sensitive, so only '/ARM64' and '/x64' are accepted;
            // '/X64' or '/arm64' exit with WRONG_ARGUMENT.
            if (parameter.Equals("/ARM64"))
            {
                downloadResult = FileDownloader.Download(ConstantStrings.VCREDIST_FILE_NAME_ARM64,
                                                         ConstantStrings.VCREDIST_DOWNLOAD_URL_ARM64);
            }
            else if (parameter.Equals("/x64"))
            {
                downloadResult =FileDownloader.Download(ConstantStrings.VCREDIST_FILE_NAME_X64,
                                                         ConstantStrings.VCREDIST_DOWNLOAD_URL_X64);
            }
            else
            {
                Exit(ERROR_CODE.WRONG_ARGUMENT);
                return;
            }

            if (!downloadResult)
            {
                result = ERROR_CODE.DOWNLOAD_FAILED;
                Exit(result);
                return;
            }

            // FilePath is the temp path that Download set. It is read here, before Exit deletes
            // the file.
            var installResult = FileInstaller.Install(FileDownloader.FilePath);
            if (!installResult)
            {
                // The installer's own exit code is not passed on; any code it rejects becomes 104.
                result = ERROR_CODE.INSTALLTION_FAILED;
            }

            Exit(result);
        }
    }
}
