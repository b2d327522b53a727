/*
 * Entry point that takes the pipe name as its first argument, hooks LogWriter to the pipe's line
 * event, runs the pipe client on a thread-pool task and keeps the main thread looping until the
 * client reports Stop.
 */
using Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog.Local;
using Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog.Pipe;

namespace Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog
{
    public class Program
    {
        private static ConsoleClientPipe? _clientPipe;

        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Closing console: No pipename was given");
                Console.ReadLine();
                return;
            }

            AppDomain.CurrentDomain.ProcessExit += OnExit;

            _clientPipe = new ConsoleClientPipe(args[0]);

            // Subscribed before the client starts, so lines are printed from the first read.
            LogWriter.Start();

            _ = Task.Run(() => _clientPipe.StartClientPipe());
            do
            {

            } while (_clientPipe != null && !_clientPipe.Stop);
        }

        private static void OnExit(object? sender, EventArgs e)
        {
            _clientPipe?.StopClientPipe();
        }
    }
}
