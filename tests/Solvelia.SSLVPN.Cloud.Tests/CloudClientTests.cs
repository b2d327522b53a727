using System.Net;
using System.Net.Http;
using System.Text;
using Microsoft.IdentityModel.JsonWebTokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Solvelia.SSLVPN.Cloud.DTOs.Enrollment;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Client;
using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Cloud.Exceptions;
using Solvelia.SSLVPN.Cloud.Extensions;
using Solvelia.SSLVPN.Cloud.Services;
using Solvelia.SSLVPN.Cloud.ValueObjects;
using Solvelia.SSLVPN.Cloud.WebSockets;
using Stubs.Cloud;

namespace Solvelia.SSLVPN.Cloud.Tests;

/// <summary>
/// The cloud client against stubs/CloudServer on 127.0.0.1, along the path the service (008)
/// takes: enroll with a token, refresh, keep the websocket, fetch jobs after a notify, answer them.
/// </summary>
public class CloudClientTests : IAsyncLifetime
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);
    private CloudServer _server = null!;

    public Task InitializeAsync()
    {
        _server = CloudServer.Start();
        return Task.CompletedTask;
    }

    public async Task DisposeAsync() => await _server.DisposeAsync();

    /// <summary>
    /// An unsigned enrollment token as the cloud hands it out, with the claims EnrollmentTokenDTO reads.
    /// </summary>
    private string MakeEnrollmentToken(bool withLicence = true, long? exp = null)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var claims = new JObject
        {
            ["enrollmentUrl"] = _server.EnrollmentUrl,
            ["refreshUrl"] = _server.RefreshUrl,
            ["websocketServerUrl"] = _server.WebsocketUrl,
            ["iat"] = now,
            ["nbf"] = now,
            ["exp"] = exp ?? now + 3600,
            ["sub"] = "tenant-1",
            ["jti"] = Guid.NewGuid().ToString()
        };
        if (withLicence)
        {
            claims["sp.license_name"] = "Business";
        }
        return new JsonWebTokenHandler().CreateToken(claims.ToString());
    }

    /// <summary>
    /// The service's enrollment: read and validate the token, then post it to its enrollmentUrl.
    /// </summary>
    private static EnrollmentProfile ReadEnrollmentProfile(string rawToken)
    {
        string payload = rawToken.ConvertToJwtObject()!.EncodedPayload.Base64UrlDecode();
        var enrollment = JsonConvert.DeserializeObject<EnrollmentTokenDTO>(payload)!;
        enrollment.Validate();
        return enrollment.ToEnrollmentProfileDTO(rawToken).ConvertToEnrollmentProfile();
    }

    private static async Task<(AccessToken, RefreshToken)> EnrollAsync(EnrollmentProfile profile)
    {
        using var tokenService = TokenServiceFactory.CreateTokenService();
        var enrollment = await tokenService.GetTokenDataAsync<EnrollmentDTO, EnrollmentProfile>(
            profile, p => p.EnrollmentUrl, p => p.GetEnrollmentToken().GetRequiredPostContent());
        return (enrollment.ConvertToAccessToken(), enrollment.ConvertToRefreshToken(profile.RefreshUrl));
    }

    private async Task<(IWsClient, Task<string>, Task)> ConnectAsync(AccessToken accessToken)
    {
        var connected = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var message = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        IWsClient wsClient = WsClientFactory.CreateWsClient(_server.WebsocketUrl);
        wsClient.WsConnectedEvent += (_, _) => connected.TrySetResult();
        wsClient.WsDataReceivedEvent += (_, args) => message.TrySetResult(args.Data.ToString());
        wsClient.WsErrorEvent += (_, args) => connected.TrySetException(args.Exception);

        // ConnectAsync returns only when the read loop ends, so it is not awaited here.
        Task reading = wsClient.ConnectAsync(new WsHeaders("1.2.3", "x64", "machine-1"), accessToken, _ => { });
        await connected.Task.WaitAsync(Timeout);
        // The client may see the handshake done before the server has taken the socket in.
        Assert.True(SpinWait.SpinUntil(() => !_server.WsConnects.IsEmpty, Timeout));
        return (wsClient, message.Task, reading);
    }

    private static StringContent Json(object value) => new(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");

    [Fact]
    public async Task Enrollment_ReturnsTokens_TheCloudAccepts()
    {
        var profile = ReadEnrollmentProfile(MakeEnrollmentToken());

        var (accessToken, refreshToken) = await EnrollAsync(profile);

        Assert.Equal(TokenStatus.Exists, accessToken.TokenStatus);
        Assert.Equal(_server.RefreshUrl, refreshToken.RefreshUrl);
        Assert.Equal(TokenStatus.Exists, await accessToken.CheckToken());
        Assert.True(Guid.TryParse(accessToken.ConvertToJwtObject()!.Subject, out _));
    }

    [Fact]
    public async Task EnrollmentToken_WithoutLicence_IsRefused()
    {
        string rawToken = MakeEnrollmentToken(withLicence: false);

        var validation = Assert.Throws<InvalidOperationException>(() => ReadEnrollmentProfile(rawToken));
        Assert.Contains("LicenseName", validation.Message);

        // The cloud refuses it as well when it is sent without the client's check.
        var profile = new EnrollmentProfile { EnrollmentUrl = _server.EnrollmentUrl, EnrollmentToken = rawToken };
        var refused = await Assert.ThrowsAsync<TokenDataException>(() => EnrollAsync(profile));
        Assert.Equal(HttpStatusCode.Forbidden, refused.Code);
    }

    [Fact]
    public async Task CheckToken_TellsExpiredFromValid_AndRefreshReturnsNewTokens()
    {
        var (accessToken, refreshToken) = await EnrollAsync(ReadEnrollmentProfile(MakeEnrollmentToken()));
        var expired = new AccessToken { RawToken = MakeEnrollmentToken(exp: DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60) };

        Assert.Equal(TokenStatus.Expired, await expired.CheckToken());
        Assert.Equal(TokenStatus.Exists, await refreshToken.CheckToken());
        Assert.Equal(TokenStatus.Invalid, await new AccessToken { RawToken = "not-a-jwt" }.CheckToken());
        Assert.Equal(TokenStatus.Missing, await new AccessToken().CheckToken());

        using var tokenService = TokenServiceFactory.CreateTokenService();
        var refreshed = await tokenService.GetTokenDataAsync<EnrollmentDTO, RefreshToken>(
            refreshToken, t => t.RefreshUrl, t => t.GetRequiredPostContent());

        Assert.NotEqual(accessToken.RawToken, refreshed.ConvertToAccessToken().RawToken);
        Assert.NotEqual(refreshToken.RawToken, refreshed.ConvertToRefreshToken(refreshToken.RefreshUrl).RawToken);
        Assert.Equal(TokenStatus.Exists, await refreshed.ConvertToAccessToken().CheckToken());
    }

    [Fact]
    public async Task Refresh_OfUnenrolledDevice_IsRefusedAsClientUnenrolled()
    {
        var (_, refreshToken) = await EnrollAsync(ReadEnrollmentProfile(MakeEnrollmentToken()));
        _server.Unenroll(refreshToken.RawToken);

        using var tokenService = TokenServiceFactory.CreateTokenService();
        var refused = await Assert.ThrowsAsync<TokenDataException>(() => tokenService.GetTokenDataAsync<EnrollmentDTO, RefreshToken>(
            refreshToken, t => t.RefreshUrl, t => t.GetRequiredPostContent()));

        // The service unenrolls on exactly this: 403 with CLIENT_UNENROLLED as the message.
        Assert.Equal(HttpStatusCode.Forbidden, refused.Code);
        Assert.Equal(nameof(ServerErrorType.CLIENT_UNENROLLED), refused.Message);
    }

    [Fact]
    public async Task WsClient_SendsRequiredHeaders_AndReceivesFramedMessageWhole()
    {
        var (accessToken, _) = await EnrollAsync(ReadEnrollmentProfile(MakeEnrollmentToken()));
        var (wsClient, message, reading) = await ConnectAsync(accessToken);

        _server.FrameSize = 7;
        await _server.QueueJobAsync("action", "system", "info", new JObject());
        var notify = JObject.Parse(await message.WaitAsync(Timeout));

        Assert.Equal("notify", (string?)notify["type"]);
        Assert.Equal(_server.JobsUrl, (string?)notify["payload"]?["url"]);
        var headers = Assert.Single(_server.WsConnects);
        Assert.Equal("win-vpn", headers["de-solvelia-product"]);
        Assert.Equal("1.2.3", headers["de-solvelia-version"]);
        Assert.Equal("x64", headers["de-solvelia-arch"]);
        Assert.Equal("machine-1", headers["de-solvelia-machine-id"]);
        Assert.Equal("Bearer " + accessToken.RawToken, headers["Authorization"]);

        await wsClient.CloseAsync();
        await reading.WaitAsync(Timeout);
        await wsClient.DisposeAsync();
    }

    [Fact]
    public async Task Notify_JobServiceFetchesQueuedJobs_AndPostsResult()
    {
        var (accessToken, _) = await EnrollAsync(ReadEnrollmentProfile(MakeEnrollmentToken()));
        var (wsClient, message, _) = await ConnectAsync(accessToken);
        await _server.QueueJobAsync("action", "connections", "start", new JObject { ["connectionId"] = "c1" });
        await _server.QueueJobAsync("action", "client", "action", new JObject { ["action"] = "state" });

        var notifyDTO = await ReceiveServiceFactory.CreateReceiveService().GetDtoObject<NotifyDTO>(await message.WaitAsync(Timeout));
        using var jobService = JobServiceFactory.CreateJobService();
        var jobs = new List<JobReceivedDTO>();
        var end = await Assert.ThrowsAsync<HttpRequestException>(async () =>
        {
            while (true) jobs.Add(await jobService.GetJobAsync(accessToken, notifyDTO));
        });

        Assert.Equal(HttpStatusCode.NotFound, end.StatusCode);
        Assert.Equal(2, jobs.Count);
        Assert.Equal((JobType.action, JobModuleType.connections, JobCommandType.start),
            (jobs[0].GetJobType(), jobs[0].GetModule(), jobs[0].GetCommand()));
        Assert.Equal("c1", (string?)jobs[0].Payload.Data["connectionId"]);

        var response = new JobResponseDTO<ClientActionResponseDTO>(jobs[1], new ClientActionResponseDTO { State = "OPEN" }) { Status = 200 };
        await jobService.SendJobAsync(notifyDTO, accessToken, Json(response));

        var result = Assert.Single(_server.Results);
        Assert.Equal(jobs[1].Id, (string?)result["id"]);
        Assert.Equal(200, (int?)result["status"]);
        Assert.Equal("OPEN", (string?)result["data"]?["state"]);
        await wsClient.DisposeAsync();
    }

    [Fact]
    public async Task SendJobError_PostsFailedStatusWithMessage()
    {
        var (accessToken, _) = await EnrollAsync(ReadEnrollmentProfile(MakeEnrollmentToken()));
        await _server.QueueJobAsync("model", "applyprofile", "set", new JObject());
        var notifyDTO = new NotifyDTO { Payload = new NotifyPayloadDTO { Url = _server.JobsUrl } };
        using var jobService = JobServiceFactory.CreateJobService();
        var job = await jobService.GetJobAsync(accessToken, notifyDTO);

        await jobService.SendJobErrorAsync(notifyDTO, job, accessToken, "TIMEOUT");

        var result = Assert.Single(_server.Results);
        Assert.Equal(job.Id, (string?)result["id"]);
        Assert.Equal((int)JobErrorCodes.FAILED, (int?)result["status"]);
        Assert.Equal("TIMEOUT", (string?)result["data"]?["message"]);
    }

    [Fact]
    public void WsLimits_DelayIsNeverZero_SameOnEachReadAndCapped()
    {
        var wsLimits = new WsLimits(0);

        Assert.InRange(wsLimits.NextConnectTryInSeconds, 1, 300);
        Assert.Equal(wsLimits.NextConnectTryInSeconds, wsLimits.NextConnectTryInSeconds);
        Assert.True(new WsLimits(2).NextConnectTryInSeconds > wsLimits.NextConnectTryInSeconds);
        Assert.Equal(300, new WsLimits(1000).NextConnectTryInSeconds);
    }
}
