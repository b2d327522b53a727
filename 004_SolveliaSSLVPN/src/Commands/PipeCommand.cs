using Solvelia.SSLVPN.Utilities;
using System;
using System.Security;

namespace Solvelia.SSLVPN.Commands
{
    /// --------------------------------------------------------------------------------------------
    /// legacy pipe-comunication
    /// --------------------------------------------------------------------------------------------

    /// <summary>
    /// Standard Pipe command with Payload
    /// </summary>


    public class PipeCommand
    {
        public CommandTypes Command { get; set; }
        public PayloadTypes Payloadtype { get; set; }
        public long Timestamp { get; set; }
        /// <summary>
        /// The data is wrapped so Dispose can release it whatever its type.
        /// </summary>
        public Payload<object> DataObject { get; set; }

        public PipeCommand(CommandTypes command, PayloadTypes payloadtype, object data)
        {
            Command = command;
            Payloadtype = payloadtype;
            Timestamp = DateTimeOffset.Now.ToUnixTimeSeconds();
            DataObject = new Payload<object>(data);
        }

        public void Dispose()
        {
            // Dispose the payload, which will handle clearing sensitive data and disposing of necessary resources
            DataObject?.Dispose();

        }

        /// <summary>
        /// Payload class can hold any object
        /// disposable data will be disposed
        /// byte[] data will be cleared
        /// </summary>
        
        public class Payload<TData>
        {
            public TData Data { get; set; }  // Holds dynamic data depending on Type (e.g., DTO or Response)

            public Payload(TData data)
            {
                Data = data;
            }

            /// <summary>
            /// Disposable data is disposed and byte arrays are wiped; strings and other objects are
            /// left as they are.
            /// </summary>
            public void Dispose()
            {
                // If the data is disposable, dispose of it as well
                if (Data is IDisposable disposableData)
                {
                    disposableData.Dispose();
                }
                if (Data is byte[] dataArray)
                {
                    DataWiper.ClearByteArray(ref dataArray);
                }
                
            }
        }
    }
}
