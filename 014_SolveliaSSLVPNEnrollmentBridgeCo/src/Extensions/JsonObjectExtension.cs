/*
 * Turns loosely typed payloads and JSON strings into typed models with Newtonsoft.Json. The
 * conversion helpers round-trip a value through a JObject or JArray so that properties are copied
 * by name into TPayload. The pipe readers parse a PipeCommand, and TryDeserializeCommand also
 * reads the inner binary DataTransferCommand. That reader wipes the buffers it used and reports
 * any failure through a callback instead of throwing.
 */
using System;
using System.IO;
using System.Runtime.Versioning;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.EventArguments;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Models;
using Solvelia.SSLVPN.Utilities;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Extensions;

[SupportedOSPlatform("windows")]
public static class JsonObjectExtension
{
    /// <summary>
    /// Serializes payloadData to a JObject and reads it back as TPayload, so any object with
    /// matching property names converts. A value that serializes to an array or a primitive makes
    /// JObject.FromObject throw.
    /// </summary>
    public static TPayload ConvertPayload<TPayload>(this object payloadData)
    {
        var response = JObject.FromObject(payloadData).ToObject<TPayload>();
        if (response == null)
        {
            throw new ArgumentNullException($"Could not convert payload of {typeof(TPayload)}");
        }

        return response;
    }

    /// <summary>
    /// Same round trip through a JArray, so payloadData must serialize to a JSON array and TPayload
    /// is normally an array or list type.
    /// </summary>
    public static TPayload ConvertPayloadArray<TPayload>(this object payloadData)
    {
        var response = JArray.FromObject(payloadData).ToObject<TPayload>();
        if (response == null)
        {
            throw new ArgumentNullException($"Could not convert payload of {typeof(TPayload)}");
        }

        return response;
    }

    public static PipeCommand DeserializeCommand(this string data)
    {
        // Turns a null result, such as one from a JSON null, into an exception that carries the
        // raw text.
        return JsonConvert.DeserializeObject<PipeCommand>(data)
               ?? throw new ArgumentNullException("Could not deserialize async pipe data, data: " + data);
    }

    /// <summary>
    /// Returns ENROLLMENT_SUCCESS once the outer JSON and the inner bytes both read; an error in
    /// either goes to the callback and gives null.
    /// </summary>
    public static EnrollmentArgs? TryDeserializeCommand(this string data, Action<Exception>? exceptionCallback = null)
    {
        try
        {
            var command = JsonConvert.DeserializeObject<PipeCommand>(data);
            if (command == null)
            {
                return null;
            }

            // The cast expects the inner payload to already be a byte array; any other type throws
            // and reaches the outer catch, which gives null.
            var bytes = (byte[])command.DataObject.Data;
            DataTransferCommand? transferCommand = null;
            MemoryStream? ms = null;
            try
            {
                ms = new MemoryStream(bytes);
                // leaveOpen true keeps ms usable after the reader is disposed, so the finally
                // block can still wipe it.
                using (var br = new BinaryReader(ms, System.Text.Encoding.UTF8, true))
                {
                    transferCommand = DataTransferCommand.Deserialize(br);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Rethrows so the outer catch passes the error to the callback; the finally block
                // still wipes the buffers first.
                throw;
            }
            finally
            {
                // Wipe the memory stream
                DataWiper.ClearMemoryStream(ref ms, bytes.Length);

                // Wipe the byte array
                DataWiper.ClearByteArray(ref bytes);

                // dispose transferCommand
                transferCommand?.Dispose();
            }

            // transferCommand is disposed in the finally block, so the result is a fixed success
            // value that carries none of the parsed data.
            return new EnrollmentArgs(EnrollmentEnum.SUCCEED, ErrorCodeEnum.ENROLLMENT_SUCCESS);
        }
        catch (Exception e)
        {
            if (exceptionCallback != null)
            {
                exceptionCallback(e);
            }

            return null;
        }
    }

    /// <summary>
    /// A null or empty string gives default, which is null for reference types, rather than a parse
    /// error.
    /// </summary>
    public static TObject? ConvertJsonToObject<TObject>(this string jsonString)
    {
        if (string.IsNullOrEmpty(jsonString))
        {
            return default;
        }

        return JsonConvert.DeserializeObject<TObject>(jsonString);
    }
}
