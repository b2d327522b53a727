/*
 * Builds a Serializer whose settings register the SecureString converter, so SecureString values
 * are written as JSON byte arrays; each call returns a new instance.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.DataTransfere.Converters;
using Solvelia.SSLVPN.DataTransfere.Serializers;

namespace Solvelia.SSLVPN.DataTransfere.Factories
{
    public sealed class SerializerFactory
    {
        public static Serializer Create()
        {
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
            {
                Converters = { new SecureStringByteConverter() }
            };
            return new Serializer(jsonSerializerSettings);
        }
    };
};
