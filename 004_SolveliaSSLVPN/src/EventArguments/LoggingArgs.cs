using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.EventArguments
{
    /// <summary>
    /// This is the argument handler for application loggings
    /// </summary>
    public class LoggingArgs
    {
        /// <summary>
        /// Gets or sets the log level
        /// </summary>
        public int LogLevel { get; set; }

        /// <summary>
        /// Gets or sets the server based log message
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// Gets or sets whether the log message is system based or not.
        /// </summary>
        public bool IsSystem { get; set; }

        /// <summary>
        /// Gets or sets the connection used in the event.
        /// </summary>
        public Connection Connection { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggingArgs"/> class.
        /// </summary>
        public LoggingArgs()
        {
            // Non-null defaults let handlers read Msg and Connection without checks. LogLevel
            // stays 0 and IsSystem false.
            Msg = "";
            Connection = new Connection();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggingArgs"/> class.
        /// </summary>
        /// <param name="logLevel">The loglevel.</param>
        /// <param name="msg">The server based log message.</param>
        /// <param name="isSystem">Shows whether the log message is system based or not.</param>
        /// <param name="connection">The connection used in the event.</param>
        public LoggingArgs(int logLevel, string msg, bool isSystem, Connection connection)
        {
            // Values are stored as given, and a null message or connection is not replaced.
            LogLevel = logLevel;
            Msg = msg;
            IsSystem = isSystem;
            Connection = connection;
        }
    }
}
