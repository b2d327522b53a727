/*
 * Parses one raw log line into timestamp, level and message text, filling the three properties in
 * that order. The index fields carry positions between helper calls, and each helper returns a
 * fixed placeholder string if its Substring throws. The line is split on " [" groups: only the
 * last piece becomes the message, and the earlier pieces are sent to LogWriter.WriteFormattedLog.
 */
using System;
using Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog.Local;

namespace Solvelia.SSLVPN.EnrollmentBridge.ConsoleLog.Models 
{
    internal struct LogMessage 
    {
        public string Timestamp { get; set; }
        public string LogLevel { get; set; }
        public string Message { get; set; }

        private int _messageIndex = 0;
        private int _logLevelIndex = 0;
        private int _timestampIndex = 0;

        public string LastTimestamp = string.Empty;
        public LogMessage(string msg) { 
            Timestamp = string.Empty;
            LogLevel = string.Empty;
            Message = string.Empty;

            Timestamp = GetTimestamp(msg);
            LogLevel = GetLogLevel(msg);

            Message = CheckMultipleMessage(msg);            
        }

        private string CheckMultipleMessage(string msg) {
            // The substring starts at the last '[', so its own LastIndexOf is 0 and every line
            // containing '[' takes the splitting branch.
            int firstSplitterIndex = msg.LastIndexOf("[");
            if (msg.Substring(firstSplitterIndex).LastIndexOf("[") != -1)
            {
                string _lastMessage = SeperateMessages(msg);
                return GetMessage(_lastMessage);
            }


            return GetMessage(msg.Substring(_messageIndex));
        }

        private string SeperateMessages(string msg) 
        {
            try
            {
                // Example: " [T1] [ INFO ] : hi" splits into "", "T1]" and " INFO ] : hi"; the
                // last piece gives the message ": hi".
                string[] _messages = msg.Split(" [");
                string _lastMessage = string.Empty;
                for (int i = 0; i < _messages.Length; i++)
                {
                    if (i == _messages.Length - 1) 
                    {
                        _lastMessage = _messages[i];
                        continue;
                    }

                    LogWriter.WriteFormattedLog(_messages[i]);
                }
                return _lastMessage;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString()); 
                return ex.Message;
            }
            
        }

        private string GetMessage(string msg) { 
             try
             {
                 // The message keeps its leading colon; with no colon IndexOf gives -1, Substring
                 // throws and " Message" is returned.
                 _messageIndex = msg.IndexOf(':');
                 return msg.Substring(_messageIndex);
            }
            catch
            {
                return " Message";
            }
            
        }
        private string GetLogLevel(string msg) {
            try
            {
                // The level is the text from the first ']' up to the next ':', minus that ']'; for
                // " [T1] [ INFO ] : hi" it is " [ INFO ] ".
                _logLevelIndex = msg.IndexOf("]");
                var _message = msg.Substring(_logLevelIndex);
                _messageIndex = _message.IndexOf(":");
                return _message.Substring(1, _messageIndex - 1);
            }
            catch
            {
                return "LogLevel";
            }
        }
        private string GetTimestamp(string msg) {
            try
            {
                _timestampIndex = msg.IndexOf(']'); // this index points to the end of the timestamp
                // With no ']' the index is -1 and Substring(0, 0) returns an empty timestamp
                // instead of throwing.
                LastTimestamp = msg.Substring(0, _timestampIndex + 1);
                return LastTimestamp;
            }
            catch 
            {
                return "TimeStamp";
            }
        }
    }
}
