using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Cloud.ValueObjects;

namespace Solvelia.SSLVPN.Cloud.Services;

/// <summary>
/// Fetches the jobs a notify announces and posts their results, both at the notify's url with
/// the access token as bearer. Each GET hands out the next job; 404 means none is left and
/// surfaces as an HttpRequestException with that status.
/// </summary>
internal class JobService : IJobService
{
    private readonly HttpClient _httpClient;

    public JobService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    private static HttpRequestMessage CreateRequest(HttpMethod method, NotifyDTO notifyDTO, AccessToken accessToken)
    {
        var request = new HttpRequestMessage(method, notifyDTO.Payload.Url);
        request.Headers.Authorization = new AuthenticationHeaderValue(accessToken.Type, accessToken.RawToken);
        return request;
    }

    public async Task<JobReceivedDTO> GetJobAsync(AccessToken token, NotifyDTO notifyDTO)
    {
        using var request = CreateRequest(HttpMethod.Get, notifyDTO, token);
        using var response = await _httpClient.SendAsync(request);
        response.EnsureSuccessStatusCode();

        string json = await response.Content.ReadAsStringAsync();
        return JsonConvert.DeserializeObject<JobReceivedDTO>(json) ?? throw new InvalidOperationException("Received job is (null).");
    }

    public async Task SendJobAsync(NotifyDTO notifyDTO, AccessToken accessToken, HttpContent httpContent)
    {
        using var request = CreateRequest(HttpMethod.Post, notifyDTO, accessToken);
        request.Content = httpContent;
        using var response = await _httpClient.SendAsync(request);
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Posts the job's result with status FAILED (500) and the message.
    /// </summary>
    public async Task SendJobErrorAsync(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO, AccessToken accessToken, string message)
    {
        var jobResponseDTO = new JobResponseDTO<JobErrorDTO>(jobReceivedDTO, new JobErrorDTO { Message = message })
        {
            Status = (int)JobErrorCodes.FAILED
        };

        var content = new StringContent(JsonConvert.SerializeObject(jobResponseDTO), Encoding.UTF8, "application/json");
        await SendJobAsync(notifyDTO, accessToken, content);
    }

    public void Dispose()
    {
        _httpClient.Dispose();
    }
}
