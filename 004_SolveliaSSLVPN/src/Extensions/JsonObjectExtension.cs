/*
 * Pulls an updater's JSON output out of mixed text and deserializes JSON strings into objects with
 * Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;
using Solvelia.SSLVPN.DTOs.Update;

namespace Solvelia.SSLVPN.Extensions
{
    public static class JsonObjectExtension
    {
        public static UpdateOutputDTO? ConvertToUpdateOutputDTO(this string data)
        {
            try
            {
                // For input like log {"x":1} followed by a newline and more lines, only {"x":1} is
                // deserialized. Text without "{" and any parse error both return null.
                int startIndex = data.IndexOf('{');
                if (startIndex == -1)
                {
                    return null;
                }

                // The JSON line alone: the updater's host writes its log lines around it.
                string dataToProcess = data[startIndex..].Split('\n')[0];

                return JsonConvert.DeserializeObject<UpdateOutputDTO>(dataToProcess);
            }
            catch (Exception)
            {
                return null;
            }
        }
        

        public static TObject? ConvertJsonToObject<TObject>(this string jsonString)
        {
            // Null or empty input returns default without calling the parser.
            return string.IsNullOrEmpty(jsonString) ? default : JsonConvert.DeserializeObject<TObject?>(jsonString);
        }
    }
}
