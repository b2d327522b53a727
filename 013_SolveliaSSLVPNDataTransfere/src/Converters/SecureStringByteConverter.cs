/*
 * Json.NET converter that writes a SecureString as a JSON array of byte values and reads such an
 * array back into a SecureString. The bytes come from TypeConverter.SecureStringToBytes, and each
 * byte read back becomes one character through BytesToSecureString. Temporary arrays and lists are
 * zeroed in finally blocks on both paths. The serializer and deserializer factories register it.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.DataTransfere.Utilities;
using System.Runtime.InteropServices;
using System.Security;

namespace Solvelia.SSLVPN.DataTransfere.Converters
{
    internal class SecureStringByteConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            // Anything that is not a SecureString, null included, is written as an empty array [].
            if (value is not SecureString secureString)
            {
                writer.WriteStartArray();
                writer.WriteEndArray();
                return;
            }

            byte[]? byteArray = null;
            GCHandle handle = default;
            try
            {
                handle = GCHandle.Alloc(byteArray, GCHandleType.Pinned);
                byteArray = TypeConverter.SecureStringToBytes(ref secureString, ref byteArray);

                writer.WriteStartArray();

                foreach (byte b in byteArray)
                {
                    writer.WriteValue(b);
                }

                writer.WriteEndArray();
                writer.Flush();
            }
            finally
            {
                // The byte copy is zeroed after writing, even if the writer throws; the handle is
                // freed only when it was actually allocated.
                DataWiper.ClearNullableByteArray(ref byteArray);

                if (handle.IsAllocated)
                {
                    handle.Free();
                }
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            // A JSON null yields null rather than an empty SecureString.
            if (reader.TokenType == JsonToken.Null)
                return null!;

            byte[]? byteArray = null;
            List<byte> byteList = new List<byte>();
            try
            {
                // Reads value tokens until the closing bracket; e.g. 65 becomes byte 65 and later
                // char 'A', while a value above 255 makes Convert.ToByte throw.
                while (reader.Read())
                {
                    if (reader.TokenType == JsonToken.EndArray)
                        break;

                    byteList.Add(Convert.ToByte(reader.Value));
                }

                byteArray = byteList.ToArray();
                return TypeConverter.BytesToSecureString(ref byteArray);
            }
            finally
            {
                // The list and the array are both zeroed even when conversion throws.
                DataWiper.ClearByteList(ref byteList);
                DataWiper.ClearNullableByteArray(ref byteArray);
            }
        }

        /// <summary>
        /// Matches only the exact SecureString type.
        /// </summary>
        public override bool CanConvert(Type objectType) => objectType == typeof(SecureString);
    }
}
