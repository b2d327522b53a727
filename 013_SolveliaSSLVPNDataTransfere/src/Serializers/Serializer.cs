/*
 * Serializes objects to JSON bytes with the settings it was built with. Output goes through a
 * JsonTextWriter over a StreamWriter into a MemoryStream, all held in fields so that Dispose can
 * close them afterwards. Both methods follow the same steps and return a copy of the stream
 * contents; the generic one serializes through the static type T.
 */
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.DataTransfere.Serializers
{
    public class Serializer
    {
        private readonly JsonSerializerSettings _jsonSerializerSettings;

        /// <summary>
        /// Replaced on each serialize call; Dispose closes only the latest set.
        /// </summary>
        private MemoryStream? _memoryStream;
        private StreamWriter? _streamWriter;
        private JsonTextWriter? _jsonTextWriter;

        public Serializer(JsonSerializerSettings jsonSerializerSettings)
        {
            _jsonSerializerSettings = jsonSerializerSettings;
        }

        public byte[] SerializeObjectToByteArray(ref object obj)
        {
            _memoryStream = new MemoryStream();
            _streamWriter = new StreamWriter(_memoryStream);
            _jsonTextWriter = new JsonTextWriter(_streamWriter);

            JsonSerializer serializer = JsonSerializer.Create(_jsonSerializerSettings);
            serializer.Serialize(_jsonTextWriter, obj);
            // Flush pushes buffered text from the JSON writer through the StreamWriter into the
            // stream; without it ToArray could miss the tail of the output.
            _jsonTextWriter?.Flush();

            _memoryStream.Position = 0;

            return _memoryStream.ToArray();
        }

        public byte[] SerializeGenericObjectToByteArray<T>(ref T obj)
        {
            _memoryStream = new MemoryStream();
            _streamWriter = new StreamWriter(_memoryStream);
            _jsonTextWriter = new JsonTextWriter(_streamWriter);

            JsonSerializer serializer = JsonSerializer.Create(_jsonSerializerSettings);
            serializer.Serialize(_jsonTextWriter, obj);
            _jsonTextWriter?.Flush();

            _memoryStream.Position = 0;

            return _memoryStream.ToArray();
        }

        public void Dispose()
        {
            // The JSON writer is closed first so its remaining output passes into the StreamWriter
            // before that and the stream are closed.
            _jsonTextWriter?.Close();
            _streamWriter?.Close();
            _streamWriter?.Dispose();
            _memoryStream?.Close();
            _memoryStream?.Dispose();
        }
    };
};
