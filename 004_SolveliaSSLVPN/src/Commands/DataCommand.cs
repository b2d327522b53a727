/*
 * Frames a typed payload for pipe messages. DataCommand<T> writes a fixed header of command code,
 * payload type and timestamp, then lets the payload write itself. It reads the same layout back by
 * constructing an empty T and filling it from the reader. DataCommandBase carries the header
 * alone, so a receiver can learn which command arrived before it picks T. Both enums travel as
 * 32-bit integers holding their ordinal values, and IBinarySerializable is the contract each
 * payload type implements.
 */
using Solvelia.SSLVPN.Utilities;
using System;
using System.IO;

namespace Solvelia.SSLVPN.Commands
{
    /// --------------------------------------------------------------------------------------------
    /// Secure Pipe-Communication
    /// --------------------------------------------------------------------------------------------

    /// <summary>
    /// Generic DataCommand
    /// </summary>

    public class DataCommand<T> : DataCommandBase where T : IBinarySerializable, IDisposable, new()
    {
        /// <summary>
        /// Disposing the command also disposes this object, so the command owns it.
        /// </summary>
        public T DataObject { get; set; }

        public DataCommand(CommandTypes command, PayloadTypes payloadType, T data)
            : base(command, payloadType)
        {
            DataObject = data;
        }

        /// <summary>
        /// The header is 16 bytes: two Int32 values and one Int64, little-endian as BinaryWriter
        /// writes them, followed by whatever T writes with no length prefix. Example: CMD_CONNECT
        /// (ordinal 15) with CONNECTION_DTO (ordinal 3) starts with 0F 00 00 00 03 00 00 00 and
        /// then the eight timestamp bytes.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write((int)Command);
            writer.Write((int)PayloadType);
            writer.Write(Timestamp);

            // Only serialize the specific data object if it's not null
            if (DataObject != null)
            {
                DataObject.Serialize(writer);  // Serialize the data specific to the generic type T
            }
            else
            {
                // The header has already been written to the writer when this throws, so the
                // stream holds a partial message at that point.
                throw new InvalidOperationException("DataObject cannot be null during serialization.");
            }
        }

        // Deserialize method, specific to the DataCommand<T>
        public static DataCommand<T> Deserialize(BinaryReader reader)
        {
            // Fields must be read in exactly the order Serialize wrote them. The command code is
            // cast only later, and casting an int to an enum does not throw, so an unknown code
            // becomes an undefined CommandTypes value.
            var command = reader.ReadInt32();
            var payloadType = (PayloadTypes)reader.ReadInt32();
            var timestamp = reader.ReadInt64();

            // Create an instance of the generic payload object
            var dataObject = new T();
            // T reads the bytes after the 16-byte header from the same reader, so its reads must
            // mirror its own Serialize.
            dataObject.Deserialize(reader);  // Deserialize specific data into T

            // The constructor stamps the current time, so the initializer replaces that with the
            // sender's timestamp read above.
            return new DataCommand<T>((CommandTypes)command, payloadType, dataObject)
            {
                Timestamp = timestamp
            };
        }

        public void Dispose()
        {
            DataObject?.Dispose();
        }
    }

    /// <summary>
    /// Base class for incoming DataCommands
    /// Allows for DataCommand deserialization before it's converted to the final generic type
    /// </summary>

    public class DataCommandBase
    { 
        /// <summary>
        /// DataCommandFactory.DeserializeBaseCommand fills these header fields from the first 16
        /// bytes without touching the payload.
        /// </summary>
        public CommandTypes Command { get; set; }
        public PayloadTypes PayloadType { get; set; }
        public long Timestamp { get; set; }

        public DataCommandBase(CommandTypes command, PayloadTypes payloadType)
        {
            Command = command;
            PayloadType = payloadType;
            // Unix time in whole seconds at creation; deserializers overwrite it with the value
            // from the wire.
            Timestamp = DateTimeOffset.Now.ToUnixTimeSeconds();
        }
    }

    /// <summary>
    /// Values cross the pipe as ordinal Int32 codes, so both ends need the same member order;
    /// inserting or reordering a member shifts the code of every member after it.
    /// </summary>
    public enum CommandTypes
    {
        CMD_UNKNOWN,
        CMD_UNPROTECT,
        CMD_PROTECT,
        CMD_UNPROTECT_RESPONSE,
        CMD_UNPROTECT_CONNECTION,
        CMD_PROTECT_CONNECTION,
        CMD_UNPROTECT_APP_SETTINGS,
        CMD_PROTECT_APP_SETTINGS,
        CMD_UNPROTECT_STRING,
        CMD_PROTECT_STRING,
        CMD_UNINSTALL_COMPLETE,
        CMD_UNINSTALL_FAILED,
        CMD_UNINSTALL_OLD_CLIENT,
        CMD_UNINSTALL_PROGRESS,
        CMD_INTERNET_CONNECTIVITY,
        CMD_CONNECT,
        CMD_SENT_OTP,
        CMD_DISCONNECT,
        CMD_DISCONNECT_ALL,
        CMD_CONNECTIONSTATUS,
        CMD_CONNECTION_GET,
        CMD_USER_CONNECTION_CONNECT,
        CMD_USER_CONNECTION_REMOVE,
        CMD_USER_CONNECTION_RESET_PIN,
        CMD_SYSCONNECTION_LIST,
        CMD_SYSCONNECTION_ADD,
        CMD_SYSCONNECTION_UPDATED,
        CMD_SYSCONNECTION_REMOVE,
        CMD_SYSCONNECTION_REMOVE_ALL,
        CMD_SYSCONNECTION_DELETE_USER_CREDENTIALS,
        CMD_SET_SYSTEM_SETTINGS,
        CMD_UPDATER_STATUS_CHANGED,
        CMD_UPDATER_START_UPDATE,
        CMD_UPDATER_USER_CANCEL,
        CMD_LOG_UPDATE,
        CMD_LOG_SET,
        CMD_READ_LOG,
        CMD_DELETE_LOG,
        CMD_DELETE_LOG_BY_TAG,
        CMD_DELETE_LOG_BY_CONNECTION,
        CMD_GET_LOG_LIST,
        CMD_GET_DB_LOG_LIST,
        CMD_SET_DB_LOG_LIST,
        CMD_GET_DB_LOG_LIST_BY_AMOUNT,
        CMD_SET_DB_LOG_LIST_BY_AMOUNT,
        CMD_DIAGNOSIS_INIT,
        CMD_DIAGNOSIS_GET_PUBLICIP,
        CMD_DIAGNOSIS_GET_SERVERCONNECTIVITY,
        CMD_DIAGNOSIS_GET_VPNCONNECTIVITY,
        CMD_DIAGNOSIS_WRITEREPORT,
        CMD_DIAGNOSIS_RESULT,
        CMD_ENROLLMENT_APPLY,
        CMD_CONNECTIONS_LOADED,
        CMD_CLOUD_STATUS_CHANGED,
        CMD_CLOUD_UNENROLLMENT,
        CMD_GRACEFULL_SHUTDOWN,
        CMD_LOAD_PROFILE,
        CMD_APPLY_PROFILE,
        CMD_CLIENT_RESPONSE,
        CMD_GET_DIAGNOSIS, 
        CMD_CLIENT_LOG_WRITE,
        CMD_CLIENT_LOG_GET,
        CMD_HANDSHAKE_INPROGRESS,
        CMD_SYSCONNECTION_DELETE_PIN,
        CMD_GET_VPN_STATUS,
        CMD_USER_CONNECTION_GET_OTP,
        CMD_USER_CONNECTION_SET_OTP,
        CMD_MULTI_DELETE_CONNETION,
        CMD_FORCE_PIN,
        CMD_CONNECTION_MIGRATED,
        CMD_GET_MIGRATED_CONNECTIONS,
        CMD_EXTERNAL_WEB_AUTH,
        CMD_NRPT_ADD,
        CMD_NRPT_REMOVE
    }

    /// <summary>
    /// marking the data type transferred
    /// </summary>
    public enum PayloadTypes
    {
        /// <summary>
        /// Ordinals are the wire codes, e.g. INT_32 is 0 and CONNECTION_DTO is 3, so this order
        /// must match on both sides of the pipe.
        /// </summary>
        INT_32,
        STRING,
        ERROR,

        CONNECTION_DTO,
        CONNECTION_MIGRATED_DTO,
        DTO_OTP,
        CONNECTION_OBJECT,
        CONNECTION_CREDENTIAL,
        CONNECTION_USER,
        CONNECTION_SYSTEM,
        CONNECTION_STATUS,

        SETTINGS_APP,
        SETTINGS_SYSTEM,

        DIAGNOSIS_RESULT,

        LOG_DATA_LIST,
        LOG_DATA,

        RULESET,

        INTERNET_CONNECTIVITY,
        UPDATER_STATUS,
        ENROLLMENT_ARGS,
        CLOUD_STATUS_ARGS,
        PROFILE,
        CLIENT_RESPONSE,
        REMOVE_VPN_LIST_DTO,
        WEB_AUTH_CONNECTION_DTO,
        OLD_CLIENT_UNINSTALL_ARGS
    }

    /// <summary>
    /// Serializer/Deserializer interface for byte[] pipe communication
    /// </summary>
    public interface IBinarySerializable
    {
        /// <summary>
        /// Implementations write their fields after the command header with no length or type
        /// marker, so Deserialize must read the same fields in the same order to leave the reader
        /// aligned.
        /// </summary>
        void Serialize(BinaryWriter writer);  // Serialize the object into a BinaryWriter
        void Deserialize(BinaryReader reader);  // Deserialize the object from a BinaryReader
    }


}
