/*
 * Deserializes JSON with the settings it was built with. The byte array path reads through a
 * stream, a text reader and a JSON reader held in fields so that Dispose can close them later. The
 * object paths convert to JObject or JArray first and then to T. The owner must call Dispose;
 * ReceiveHandler does so in finally.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Solvelia.SSLVPN.DataTransfere.Serializers
{
    public class Deserializer
    {
        private readonly JsonSerializerSettings _jsonSerializerSettings;

        /// <summary>
        /// Set only by DeserializeObjectFromByteArray; each call replaces the previous readers, so
        /// Dispose closes just the latest set.
        /// </summary>
        private MemoryStream? _memoryStream;
        private StreamReader? _streamReader;
        private JsonTextReader? _jsonTextReader;

        public Deserializer(JsonSerializerSettings jsonSerializerSettings)
        {
            _jsonSerializerSettings = jsonSerializerSettings;
        }

        public T? DeserializeObjectFromByteArray<T>(ref byte[] bytes)
        {
            // MemoryStream wraps the caller's array without copying it, so the array must stay
            // intact until Deserialize returns.
            _memoryStream = new MemoryStream(bytes);
            _streamReader = new StreamReader(_memoryStream);
            _jsonTextReader = new JsonTextReader(_streamReader);

            return JsonSerializer.Create(_jsonSerializerSettings).Deserialize<T>(_jsonTextReader);
        }

        public T? DeserializeObjectFromObject<T>(object obj)
        {
            if (obj is null)
            { return default; }

            JsonSerializer serializer = JsonSerializer.Create(_jsonSerializerSettings);
            // The JObject round trip sends members through the configured serializer both ways, so
            // the SecureString converter applies when writing and reading.
            return JObject.FromObject(obj, serializer).ToObject<T>(serializer);
        }

        public T? DeserializeObjectFromJArray<T>(object obj)
        {
            if (obj is null)
            { return default; }

            JsonSerializer serializer = JsonSerializer.Create(_jsonSerializerSettings);
            return JArray.FromObject(obj, serializer).ToObject<T>(serializer);
        }

        public T? DeserializeObjectFromList<T>(string? s)
        {
            if (string.IsNullOrEmpty(s))
            { return default; };

            // Uses JsonConvert with its default settings rather than _jsonSerializerSettings, so
            // the SecureString converter is not registered on this path.
            return JsonConvert.DeserializeObject<T>(s);
        }

        /// <summary>
        /// The class does not implement IDisposable, so a using statement cannot call this; callers
        /// invoke it explicitly.
        /// </summary>
        public void Dispose()
        {
            _memoryStream?.Close();
            _memoryStream?.Dispose();
            _streamReader?.Close();
            _streamReader?.Dispose();
            _jsonTextReader?.Close();
        }
    };
};
