/*
 * Converts between byte arrays and DataCommand objects in two steps. A receiver first reads only
 * the 16-byte header to learn the command and payload type, then decodes the full message once it
 * knows which T to construct. Sending wraps the payload in a DataCommand<T> and returns its bytes.
 * Both typed paths pass their working buffers to DataWiper in finally blocks, even when an
 * exception occurs.
 */
using Solvelia.SSLVPN.Utilities;
using System;
using System.IO;

namespace Solvelia.SSLVPN.Commands
{
    public class DataCommandFactory
    {
        /// <summary>
        /// Used by PipeServer to first deserialize necessary info to create a concretely typed DataCommand to pass to workers
        /// </summary>
        public static DataCommandBase DeserializeBaseCommand(byte[] data)
        {
            // Only the header is read here; any payload bytes after the first 16 are ignored, and
            // an array shorter than 16 bytes makes BinaryReader throw EndOfStreamException.
            using var stream = new MemoryStream(data);
            using var reader = new BinaryReader(stream);
            var command = reader.ReadInt32();
            var payloadType = (PayloadTypes)reader.ReadInt32();
            var timestamp = reader.ReadInt64();

            return new DataCommandBase((CommandTypes)command, payloadType)
            {
                Timestamp = timestamp
            };
        }

        /// <summary>
        /// Used by PipeWorkers to create concretely typed DataCommand<typeparamref name="T"/>
        /// </summary>

        public static DataCommand<T> CreateReceiveCommand<T>(byte[] data) where T : IBinarySerializable, IDisposable, new()
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "The data array is null.");
            }
            MemoryStream ms = null;
            try
            {
                ms = new MemoryStream(data);
                // leaveOpen keeps the stream usable after the reader is disposed, so the finally
                // block can still wipe it.
                using var reader = new BinaryReader(ms, System.Text.Encoding.UTF8, true);

                return DataCommand<T>.Deserialize(reader);
            }
            finally
            {
                // Runs whether or not Deserialize throws: it wipes the stream over the input
                // length and then passes the input array to the wiper.
                DataWiper.ClearMemoryStream(ref ms, data.Length);
                DataWiper.ClearNullableByteArray(ref data);
            }
        }

        /// <summary>
        /// Used by both PipeServer / IpeWorkers to serialize a DataCommand<typeparamref name="T"/> prior to sending it through the pipe
        /// </summary>

        public static byte[] CreateSendCommand<T>(CommandTypes commandType, PayloadTypes payloadType, T dataObject)
            where T : IBinarySerializable, IDisposable, new()
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException("dataObject", "Data object cannot be null.");
            }
            byte[] bytes = null;
            MemoryStream ms = null;
            try
            {
                ms = new MemoryStream();
                using (var writer = new BinaryWriter(ms, System.Text.Encoding.UTF8, true))
                {
                    var writeCommand = new DataCommand<T>(commandType, payloadType, dataObject);
                    writeCommand.Serialize(writer);
                    // ToArray copies the buffer before the finally block wipes the stream, so the
                    // returned array is unaffected; if serialization throws first, bytes stays
                    // null and the wipe length is 0.
                    bytes = ms.ToArray();
                    return bytes;
                }
            }
            finally
            {
                DataWiper.ClearMemoryStream(ref ms, bytes != null ? bytes.Length : 0);
            }


        }
    }
}
