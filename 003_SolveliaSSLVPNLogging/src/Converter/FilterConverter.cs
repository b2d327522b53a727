/*
 * Reads a JSON array of filter objects into a List<Filter>, picking each element's concrete class
 * from its "type" string. ReadJson requires an array token, loads the whole array, and passes each
 * element to CreateFilter. CreateFilter maps the four known type names to SourceFilter,
 * PeriodFilter, SizeFilter or FullTextFilter, using the same serializer so its settings still
 * apply. WriteJson hands the value straight back to the serializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Solvelia.SSLVPN.Logging.Filters;
using System;
using System.Collections.Generic;

namespace Solvelia.SSLVPN.Logging.Converter;

internal class FilterConverter : JsonConverter
{
    private static Filter CreateFilter(JObject jsonObject, string filterType, JsonSerializer serializer)
    {
        // The match is exact and case-sensitive, so "Source" is rejected. An unknown name throws
        // NotSupportedException, and a null ToObject result becomes a JsonSerializationException.
        return filterType switch
        {
            "source" => jsonObject.ToObject<SourceFilter>(serializer)
                ?? throw new JsonSerializationException($"Could not create SourceFilter from JSON: {jsonObject}"),
            "period" => jsonObject.ToObject<PeriodFilter>(serializer)
                ?? throw new JsonSerializationException($"Could not create PeriodFilter from JSON: {jsonObject}"),
            "size" => jsonObject.ToObject<SizeFilter>(serializer)
                ?? throw new JsonSerializationException($"Could not create SizeFilter from JSON: {jsonObject}"),
            "fulltext" => jsonObject.ToObject<FullTextFilter>(serializer)
                ?? throw new JsonSerializationException($"Could not create FullTextFilter from JSON: {jsonObject}"),
            _ => throw new NotSupportedException($"Filter type '{filterType}' is not supported.")
        };
    }

    public override bool CanConvert(Type objectType)
    {
        // Only the exact base type Filter is claimed, not its subclasses.
        return objectType == typeof(Filter);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType != JsonToken.StartArray)
            throw new JsonSerializationException("Expected StartArray token.");

        var jsonArray = JArray.Load(reader);
        var result = new List<Filter>();

        // Each element is cast to JObject, so an element that is not an object, such as a bare
        // number, fails the cast.
        foreach (JObject jsonObject in jsonArray)
        {
            // A missing key throws. A present value is turned into text, so {"type": 5} yields "5"
            // and then reaches the unsupported branch.
            var filterType = jsonObject["type"]?.ToString()
                ?? throw new JsonSerializationException("Missing 'type' property");

            var filter = CreateFilter(jsonObject, filterType, serializer);
            result.Add(filter);
        }

        return result;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        serializer.Serialize(writer, value);
    }
}
