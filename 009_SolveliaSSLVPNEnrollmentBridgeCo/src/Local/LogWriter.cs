/*
 * Prints log lines received from the pipe to the console as a timestamp, a colored level and a
 * message wrapped to the window width. Start subscribes WriteFormattedLog to the pipe's static
 * line event. Each line is parsed into a LogMessage, and building it can call WriteFormattedLog
 * again for earlier pieces of the same line, before this line's timestamp is written.
 * _lastTimestamp is shared state: it is set after each timestamp is printed, and its length sets
 * the indent of wrapped lines.
 */
using Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog.Models;
using Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog.Pipe;

namespace Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog.Local
{
    internal static class LogWriter
    {
        /// <summary>
        /// Each level is followed by a reset to this color, so the console ends up white whatever
        /// color it had before.
        /// </summary>
        private static ConsoleColor _defaultColor = ConsoleColor.White;
        private static string _lastTimestamp = string.Empty;
        public static void WriteFormattedLog(string msg)
        {
            try
            {
                if (string.IsNullOrEmpty(msg))
                {
                    return;
                }

                // Only text starting with a space and an opening bracket is printed; anything else
                // is skipped with no output.
                if (!msg.StartsWith(" ["))
                {
                    return;
                }

                LogMessage _validatedMessage = SplitMessage(msg);

                Console.Write(_validatedMessage.Timestamp);

                // Set before the message is wrapped because the wrap code reads its length to size
                // the indent of continuation lines.
                _lastTimestamp = _validatedMessage.Timestamp;

                Console.ForegroundColor = GetLogLevelColor(_validatedMessage.LogLevel);
                Console.Write(_validatedMessage.LogLevel);
                Console.ForegroundColor = _defaultColor;
                SplitLogLength(_validatedMessage.Message);
            }
            catch (Exception ex) 
            {
                Console.WriteLine("!!!  [ ERROR ]    :     An error occured while writing a message");
            }
        }

        private static void SplitLogLength(string message) 
        {
            try
            {
                // 22 columns are held back from the window width. Example: a 100-column window
                // gives 78; a 120-character message whose last space in the first 78 characters is
                // at index 70 prints 70 characters, then an indented 50-character remainder that
                // starts with that space.
                int windowSize = Console.WindowWidth - 22;
                if (message.Length > windowSize)
                {
                    int whiteSpaceIndex = message.Substring(0, windowSize).LastIndexOf(" ");
                    // No space, or a space only at index 0, forces a hard cut at the budget;
                    // Math.Max keeps that cut at one character when the budget is 0. A negative
                    // budget makes Substring throw, and the catch below reports it.
                    if (whiteSpaceIndex <= 0)
                    {
                        whiteSpaceIndex = Math.Max(windowSize, 1);
                    }
                    var remaingMessage = message.Substring(0, whiteSpaceIndex);
                    var leftOverMessage = message.Substring(whiteSpaceIndex); // String after the last white space str.based on Windowwidth
                    Console.WriteLine(remaingMessage);

                    int writeWhiteSpace = _lastTimestamp.Length + 8;
                    // The loop runs writeWhiteSpace + 1 times, so a 10-character timestamp gives a
                    // 19-space indent.
                    for (int i = 0; i <= writeWhiteSpace; i++)
                    {
                        Console.Write(" ");
                    }

                    // The two wrap methods call each other until the remainder fits, adding one
                    // nested call per printed line.
                    if (leftOverMessage.Length > windowSize)
                    {
                        SplitEvenLongerMessage(leftOverMessage, writeWhiteSpace);
                    }
                    else 
                    { 
                        Console.WriteLine(leftOverMessage);
                    }
                }
                else 
                {
                    Console.WriteLine(message);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("  [ ERROR ]    :     An error occured while splitting a message");
            }
        }

        /// <summary>
        /// Same wrap step as SplitLogLength, but it takes the indent as a parameter instead of
        /// computing it from _lastTimestamp.
        /// </summary>
        private static void SplitEvenLongerMessage(string msg, int whitespaces)
        {
            try
            {
                int _windowSize = Console.WindowWidth - 22;
                if (msg.Length > _windowSize)
                {
                    int _whiteSpaceIndex = msg.Substring(0, _windowSize).LastIndexOf(" ");
                    if (_whiteSpaceIndex <= 0)
                    {
                        _whiteSpaceIndex = Math.Max(_windowSize, 1);
                    }
                    var _remaingMessage = msg.Substring(0, _whiteSpaceIndex);
                    var _leftOverMessage = msg.Substring(_whiteSpaceIndex); // String after the last white space str.based on Windowwidth
                    Console.WriteLine(_remaingMessage);
                    for (int _i = 0; _i <= whitespaces; _i++)
                    {
                        Console.Write(" ");
                    }

                    if (_leftOverMessage.Length > _windowSize)
                    {
                        SplitLogLength(_leftOverMessage);
                    }
                    else
                    {
                        Console.WriteLine(_leftOverMessage);
                    }
                }
                else
                {
                    Console.WriteLine(msg);
                }
            }
            catch (Exception ex)
            {

                Console.WriteLine("  [ ERROR ]    :     An error occured while splitting a long message");
            }
        }
        /// <summary>
        /// If parsing throws, a default struct comes back with null properties: the timestamp and
        /// level print nothing, and SplitLogLength prints its error line.
        /// </summary>
        private static LogMessage SplitMessage(string msg)
        {
            try
            {
                return new LogMessage(msg);
            }
            catch
            {
                return new LogMessage();
            }
        }

        private static ConsoleColor GetLogLevelColor(string loglevel) 
        {
            try
            {
                // Spaces and brackets are removed so padded levels such as " [ ERROR ]" still
                // match. Any other name falls to the default white.
                switch (loglevel.Replace(" ", "").Trim('[', ']'))
                {
                    case "SUCCESS":
                        return ConsoleColor.Green;
                    case "INFO":
                        return ConsoleColor.White;
                    case "WARNING":
                        return ConsoleColor.DarkYellow;
                    case "ERROR":
                        return ConsoleColor.Red;
                    default:
                        return ConsoleColor.White;
                }
            }
            catch 
            { 
                return ConsoleColor.White;
            }
        }

        /// <summary>
        /// Needs to run before the pipe starts reading, because the pipe raises lines through a
        /// null-conditional invoke that drops them when no handler is attached.
        /// </summary>
        public static void Start() 
        {
            ConsoleClientPipe.DataReveivedEvent += WriteFormattedLog;
        }
    }    
}
