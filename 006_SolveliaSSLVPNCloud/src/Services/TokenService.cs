using System.Net.Http;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Cloud.Exceptions;

namespace Solvelia.SSLVPN.Cloud.Services;

/// <summary>
/// Posts a token request (enrollment or refresh) and reads the answer into the DTO. An error
/// status throws a TokenDataException carrying the status and the answer.
/// </summary>
internal class TokenService : ITokenService
{
    private readonly HttpClient _httpClient;

    public TokenService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<TDto> GetTokenDataAsync<TDto, TToken>(TToken token,
                                                            Func<TToken, string> tokenUrl,
                                                            Func<TToken, HttpContent> postContent)
    {
        using var content = postContent(token);
        using var response = await _httpClient.PostAsync(tokenUrl(token), content);
        string responseContent = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
        {
            // The server error name (such as CLIENT_UNENROLLED) becomes the message, so callers
            // can tell a refusal from other failures.
            string message = Enum.GetNames<ServerErrorType>().FirstOrDefault(responseContent.Contains)
                ?? response.ReasonPhrase
                ?? response.StatusCode.ToString();

            throw new TokenDataException(response.StatusCode, responseContent, message);
        }

        return JsonConvert.DeserializeObject<TDto>(responseContent) ?? throw new InvalidOperationException("Token data is (null).");
    }

    public void Dispose()
    {
        _httpClient.Dispose();
    }
}
