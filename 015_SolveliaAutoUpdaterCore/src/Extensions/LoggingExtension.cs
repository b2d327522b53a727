/*
 * Writes messages to standard output or standard error, swallowing any exception the console write
 * raises so logging cannot interrupt the caller.
 */
using System;

namespace Solvelia.AutoUpdater.Core.Extensions
{
    public static class LoggingExtension
    {
        public static void WriteInformation(this string? msg)
        {
            try
            {
                Console.WriteLine(msg);
            }
            catch (System.Exception)
            {
                // ignore
            }
        }

        public static void WriteError(this string? msg)
        {
            try
            {
                Console.Error.WriteLine(msg);
            }
            catch (System.Exception)
            {
                // ignore
            }
        }
    }
}
