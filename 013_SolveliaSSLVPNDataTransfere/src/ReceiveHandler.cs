/*
 * Static entry points that turn received payloads back into typed objects. Each call builds a
 * fresh Deserializer from DeserializerFactory and disposes it in finally. Any exception is
 * swallowed and default(T) is returned, so a failure looks the same as a payload that really was
 * null. Both byte array overloads zero the input array afterwards, which leaves the caller's
 * buffer unusable once the call returns. The object and string overloads go through JObject,
 * JArray or a JSON string instead.
 */
using Solvelia.SSLVPN.DataTransfere.Factories;
using Solvelia.SSLVPN.DataTransfere.Serializers;
using Solvelia.SSLVPN.DataTransfere.Utilities;

namespace Solvelia.SSLVPN.DataTransfere.Utilities
{
    public static class ReceiveHandler
    {
        /// <summary>
        /// Although the array is passed by value, it still refers to the caller's array, so the
        /// caller's bytes are zeroed too.
        /// </summary>
        public static T? Handle<T>(byte[] data)
        {
            Deserializer? deserializer = null;
            try
            {
                deserializer = DeserializerFactory.Create();
                return deserializer.DeserializeObjectFromByteArray<T?>(ref data);
            }
            catch (Exception)
            {
                return default(T);
            }
            finally
            {
                // Runs after the result is produced or the exception is caught, so the bytes are
                // cleared only once deserialization has finished with them.
                DataWiper.ClearByteArray(ref data);
                deserializer?.Dispose();
            }
        }

        /// <summary>
        /// Same as the overload above; the ref only lets the callee replace the caller's variable.
        /// </summary>
        public static T? Handle<T>(ref byte[] data)
        {
            Deserializer? deserializer = null;
            try
            {
                deserializer = DeserializerFactory.Create();
                return deserializer.DeserializeObjectFromByteArray<T?>(ref data);
            }
            catch (Exception)
            {
                return default(T);
            }
            finally
            {
                DataWiper.ClearByteArray(ref data);
                deserializer?.Dispose();
            }
        }

        /// <summary>
        /// For a payload that is already an object, e.g. a JObject or typed instance; it goes
        /// through JObject, so a payload that is a JSON array ends in default(T).
        /// </summary>
        public static T? Handle<T>(object payloadObject)
        {
            Deserializer? deserializer = null;
            try
            {
                deserializer = DeserializerFactory.Create();
                return deserializer.DeserializeObjectFromObject<T?>(payloadObject);
            }
            catch (Exception)
            {
                return default(T);
            }
            finally
            {
                deserializer?.Dispose();
            }
        }

        /// <summary>
        /// Takes a JSON string; null or empty returns default without parsing.
        /// </summary>
        public static T? HandleList<T>(string payloadObject)
        {
            Deserializer? deserializer = null;
            try
            {
                deserializer = DeserializerFactory.Create();
                return deserializer.DeserializeObjectFromList<T?>(payloadObject);
            }
            catch (Exception)
            {
                return default(T);
            }
            finally
            {
                deserializer?.Dispose();
            }
        }

        /// <summary>
        /// Like Handle(object) but via JArray, for payloads that represent a JSON array.
        /// </summary>
        public static T? HandleArray<T>(object payloadObject)
        {
            Deserializer? deserializer = null;
            try
            {
                deserializer = DeserializerFactory.Create();
                return deserializer.DeserializeObjectFromJArray<T?>(payloadObject);
            }
            catch (Exception)
            {
                return default(T);
            }
            finally
            {
                deserializer?.Dispose();
            }
        }
    };
};
