/*
 * Appends lines with a timestamp and a level to one log file in the user's temp folder, naming the
 * file once per process from its start time. A lock serializes writes, and a failed write is
 * swallowed inside Log so it does not reach the caller. The level wrappers and LogException all
 * funnel into Log.
 */
using System;
using System.IO;
using System.Threading;

namespace Solvelia.SSLVPN.Prereq.Common
{
    public static class SPLogger
    {

        /// <summary>
        /// This is evaluated once, on the first use of the class, so every line from one run goes
        /// to the same file. Two runs started in the same second would append to one shared file.
        /// </summary>
        private static readonly string _logFileName = $"Solvelia_VPN_Client_Prereq_{DateTime.Now:yyyyMMddHHmmss}.log";
        private static readonly string _logFolderPath = InitLogFolderPath();
        private static readonly object _lock = new object();

        private static string InitLogFolderPath()
        {
            try
            {
                return Path.GetTempPath();
            }
            catch
            {
                // With an empty folder, Path.Combine yields the bare file name, so the log is
                // written relative to the current working directory.
                return string.Empty;
            }
        }

        private static string GetLogFilePath()
        {
            return Path.Combine(_logFolderPath, _logFileName);
        }

        public static void Log(string message, string level = "INF")
        {
            try
            {
                // Each line holds a millisecond timestamp, the level, the managed thread id and
                // the message, followed by a newline.
                string logLine = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] (Thread {Thread.CurrentThread.ManagedThreadId}) {message}{Environment.NewLine}";
                string filePath = GetLogFilePath();

                // The lock keeps lines from concurrent threads whole, but only within this
                // process; it does not coordinate with other processes.
                lock (_lock)
                {
                    File.AppendAllText(filePath, logLine);
                }
            }
            catch
            {
                // Fail silently
            }
        }

        public static void LogInfo(string message) => Log(message, "INF");
        public static void LogWarning(string message) => Log(message, "WRN");
        public static void LogError(string message) => Log(message, "ERR");

        public static void LogException(Exception ex)
        {
            LogError($"Exception: {ex.Message}");
            LogError($"StackTrace: {ex.StackTrace}");
        }
    }
}
