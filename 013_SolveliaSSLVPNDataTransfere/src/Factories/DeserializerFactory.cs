/*
 * Builds a Deserializer whose settings register the SecureString converter, so SecureString
 * members are read from JSON byte arrays; each call returns a new instance.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.DataTransfere.Converters;
using Solvelia.SSLVPN.DataTransfere.Serializers;

namespace Solvelia.SSLVPN.DataTransfere.Factories
{
    public sealed class DeserializerFactory
    {
        public static Deserializer Create()
        {
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
            {
                Converters = { new SecureStringByteConverter() }
            };
            return new Deserializer(jsonSerializerSettings);
        }
    };
};
