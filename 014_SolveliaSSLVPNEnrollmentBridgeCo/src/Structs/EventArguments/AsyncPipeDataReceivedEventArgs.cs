using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;
using System;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.EventArguments
{
    /// <summary>
    /// Event args class to manage and pass pipe client sended data to the main app.
    /// </summary>
    [SupportedOSPlatform("Windows")]
    public class AsyncPipeDataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor and read-only afterwards, so every handler of one event sees
        /// the same command.
        /// </summary>
        public DataTransferCommand Data { get; }

        public AsyncPipeDataReceivedEventArgs(DataTransferCommand data)
        {
            Data = data;
        }
    }
}
