/*
 * Serializes outgoing objects to JSON bytes with a fresh Serializer per call, disposed in finally.
 * The non-generic overload returns an empty array for null input or any failure. The generic
 * overload lets exceptions propagate and delivers its result through the ref parameter.
 */
using Solvelia.SSLVPN.DataTransfere.Factories;
using Solvelia.SSLVPN.DataTransfere.Serializers;

namespace Solvelia.SSLVPN.DataTransfere.Utilities
{
    public static class SendHandler
    {
        public static byte[] Handle(object data)
        {
            if (data is null)
            { return Array.Empty<byte>(); }
            Serializer? serializer = null;
            try
            {
                serializer = SerializerFactory.Create();
                return serializer.SerializeObjectToByteArray(ref data);
            }
            catch (Exception)
            {
                return Array.Empty<byte>();
            }
            finally
            {
                serializer?.Dispose();
            }
        }

        public static void Handle<T>(T data, ref byte[] byteArray)
        {
            Serializer? serializer = null;
            try
            {
                serializer = SerializerFactory.Create();
                // If serialization throws, byteArray keeps its previous value and the exception
                // reaches the caller.
                byteArray = serializer.SerializeGenericObjectToByteArray(ref data);
            }
            finally
            {
                serializer?.Dispose();
            }
        }
    };
};
