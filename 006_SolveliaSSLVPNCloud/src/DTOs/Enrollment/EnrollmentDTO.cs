/*
 * Holds an enrollment response of name, code, message and a string map of extra data, filled by
 * Newtonsoft.Json, and turns the token entries of that map into AccessToken and RefreshToken value
 * objects. Each conversion looks up its key through FindToken and throws ArgumentNullException
 * when the key is missing or its value is empty, so it should only be called on a response that
 * carries that token.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Cloud.ValueObjects;

namespace Solvelia.SSLVPN.Cloud.DTOs.Enrollment;

public record EnrollmentDTO
{
    /// <summary>
    /// JSON fields that are absent keep these empty defaults, so ToString and FindToken start from
    /// non-null values.
    /// </summary>
    public EnrollmentDTO()
    {
        Name = string.Empty;
        Code = string.Empty;
        Message = string.Empty;
        Data = new Dictionary<string, string>();
    }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }

    [JsonProperty("data")]
    public Dictionary<string, string> Data { get; set; }

    /// <summary>
    /// Compares keys case-sensitively. No match, or any exception such as a null Data, gives an
    /// empty string, and the callers turn that into ArgumentNullException.
    /// </summary>
    private string FindToken(string tokenKey)
    {
        try
        {
            foreach (var keyValuePair in Data)
            {
                if (keyValuePair.Key.Equals(tokenKey))
                {
                    return keyValuePair.Value;
                }
            }
            return string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public AccessToken ConvertToAccessToken()
    {
        string tokenData = FindToken("accessToken");
        AccessToken accessToken = new AccessToken()
        {
            RawToken = string.IsNullOrEmpty(tokenData) ? throw new ArgumentNullException("accessToken") : tokenData,
            TokenStatus = TokenStatus.Exists
        };
        return accessToken;
    }

    /// <summary>
    /// refreshUrl is copied into the token as given, without any check.
    /// </summary>
    public RefreshToken ConvertToRefreshToken(string refreshUrl)
    {
        string tokenData = FindToken("refreshToken");
        RefreshToken refreshToken = new RefreshToken()
        {
            RawToken = string.IsNullOrEmpty(tokenData) ? throw new ArgumentNullException("refreshToken") : tokenData,
            TokenStatus = TokenStatus.Exists,
            RefreshUrl = refreshUrl,
        };
        return refreshToken;
    }

    /// <summary>
    /// Writes Name, Code and Message on their own lines, then one "key: value" line for each Data
    /// entry.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(Name);
        sb.AppendLine(Code);
        sb.AppendLine(Message);
        foreach(var data in Data)
        {
            sb.AppendLine($"{data.Key}: {data.Value}");
        }
        return sb.ToString();
    }
}
