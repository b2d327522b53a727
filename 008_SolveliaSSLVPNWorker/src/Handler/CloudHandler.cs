/*
 * Keeps the worker's cloud enrollment and its tokens in step between the registry and the
 * CloudStore. ApplyEnrollmentProfile decodes an enrollment JWT, checks its payload, saves the
 * profile, asks the server for tokens and then stores them and the USP information. Initialize
 * rebuilds the store's context from the registry at startup. Each access-token status change from
 * the store starts a refresh. Depending on the outcome, the refresh saves new tokens, hands
 * control to the UnenrollmentManager, or schedules itself again on a DelayedTimer.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.JsonWebTokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Solvelia.SSLVPN.Cloud.DTOs.Enrollment;
using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Cloud.Exceptions;
using Solvelia.SSLVPN.Cloud.ValueObjects;
using Solvelia.SSLVPN.Cloud.Extensions;
using Solvelia.SSLVPN.Cloud.Services;
using Solvelia.SSLVPN.DTOs;
using Solvelia.SSLVPN.Extensions;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Aggregates;
using Solvelia.SSLVPN.Worker.Stores;
using Solvelia.SSLVPN.Verification;

namespace Solvelia.SSLVPN.Worker.Handler;

[System.Runtime.Versioning.SupportedOSPlatform("Windows")]
internal class CloudHandler : HandlerBase
{
    #region PRIVATE UNMUTABLE FIELDS
    private readonly IServiceLogger _logger;
    private readonly IServiceRegistryProvider _serviceRegistryProvider;

    private readonly CloudStore _cloudStore;
    private readonly Managers.UnenrollmentManager _unenrollmentManager;

    /// <summary>
    /// Gives RetryRefreshAsync the delay, in seconds, before the next refresh attempt.
    /// </summary>
    private readonly WsLimits _wsLimits = new(0);
    #endregion

    #region PRIVATE FIELDS
    /// <summary>
    /// Holds the pending refresh retry. RetryRefreshAsync stops it before replacing it.
    /// </summary>
    private Utils.DelayedTimer? _delayTimer;
    /// <summary>
    /// Set while ApplyEnrollmentProfile runs and cleared in its finally block, so a failed
    /// enrollment does not block later calls.
    /// </summary>
    private bool _applyingEnrollment;
    #endregion

    #region CONSTRUCTOR
    public CloudHandler(
        IServiceLogger serviceLogger,
        IServiceRegistryProvider serviceRegistryProvider,
        ServiceStore serviceStore,
        ConnectionStore connectionStore,
        CloudStore cloudStore,
        Managers.UnenrollmentManager unenrollmentManager) : base(serviceStore, connectionStore)
    {
        _logger = serviceLogger;
        _serviceRegistryProvider = serviceRegistryProvider;

        _cloudStore = cloudStore;
        _unenrollmentManager = unenrollmentManager;

        // The subscription lasts until Dispose, so each token status change from the store
        // triggers a refresh until then.
        RegisterEvents();
    }

    #endregion

    #region PROPERTIES
    internal CloudContext CloudContext => _cloudStore.Context;
    #endregion

    #region PRIVATE METHODS
    private void RegisterEvents()
    {
        _cloudStore.AccessTokenStatusChanged += OnAccessTokenStatusChanged!;
    }

    private void UnregisterEvents()
    {
        _cloudStore.AccessTokenStatusChanged -= OnAccessTokenStatusChanged!;
    }

    /// <summary>
    /// As an async void handler, this returns to the store at its first await, and the refresh runs
    /// on without the store waiting for it.
    /// </summary>
    private async void OnAccessTokenStatusChanged()
    {
        await _logger.LogInfo($"Acces token status changed, status: '{(CloudContext.AccessToken as AccessToken)?.TokenStatus}'");
        await RefreshTokensAsync();
    }

    /// <summary>
    /// Throws on a null profile, a missing reply or an unenrollment reply, so
    /// ApplyEnrollmentProfile's catch clears the profile. The profile reaches the store only after
    /// the tokens are written to the registry.
    /// </summary>
    private async Task GetNewEnrollment(EnrollmentProfile enrollmentProfile)
    {
        if (enrollmentProfile == null)
        {
            throw new InvalidOperationException();
        }

        var enrollmentInformations = await GetEnrollmentAsync(enrollmentProfile) ?? throw new InvalidOperationException();
        if (string.Equals(enrollmentInformations.Message, "CLIENT_UNENROLLED"))
        {
            throw new InvalidOperationException("Client is UNENROLLED");
        }
        // The new refresh token takes the profile's RefreshUrl, so later refreshes in
        // RefreshTokensAsync post there.
        var refreshToken = enrollmentInformations.ConvertToRefreshToken(enrollmentProfile.RefreshUrl);
        var accessToken = enrollmentInformations.ConvertToAccessToken();

        await WriteTokens(refreshToken, accessToken);

        await _cloudStore.SetEnrollmentProfile(enrollmentProfile);
        await _cloudStore.SetTokens(refreshToken, accessToken);

        await InitalizeUSPInformationsAsync();
    }

    /// <summary>
    /// A 403 whose message contains CLIENT_UNENROLLED becomes a marker DTO, so callers handle it
    /// like an unenrollment reply. Any other failure is logged and yields null, which
    /// RefreshTokensAsync turns into a retry and GetNewEnrollment into an exception.
    /// </summary>
    private async Task<EnrollmentDTO?> HandleTokenDataException(TokenDataException ex)
    {
        if (ex.Code == System.Net.HttpStatusCode.Forbidden && ex.Message.Contains("CLIENT_UNENROLLED"))
        {
            return new EnrollmentDTO { Message = "CLIENT_UNENROLLED" };
        }

        await _logger.LogError($"Error occured, http code: '{ex.Code}', content: '{ex.Content}', message: '{ex.Message}'");
        return null;
    }

    /// <summary>
    /// Posts the enrollment token's content to the profile's EnrollmentUrl. Exceptions do not
    /// escape; failures come back as null or as the unenrollment marker.
    /// </summary>
    private async Task<EnrollmentDTO?> GetEnrollmentAsync(EnrollmentProfile enrollmentProfile)
    {
        try
        {
            // A new token service is made for each call and disposed when the try block ends.
            using var tokenService = TokenServiceFactory.CreateTokenService();

            return await tokenService.GetTokenDataAsync<EnrollmentDTO, EnrollmentProfile>(
                enrollmentProfile,
                profile => profile.EnrollmentUrl,
                profile => profile.GetEnrollmentToken().GetRequiredPostContent());
        }
        catch (TokenDataException ex)
        {
            return await HandleTokenDataException(ex);
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed to get enrollment, exception: '{ex.Message}'");
            return null;
        }
    }

    /// <summary>
    /// Works like GetEnrollmentAsync, but posts the refresh token's content to its own RefreshUrl.
    /// </summary>
    private async Task<EnrollmentDTO?> GetRefreshAsync(RefreshToken refreshToken)
    {
        try
        {
            using var tokenService = TokenServiceFactory.CreateTokenService();

            return await tokenService.GetTokenDataAsync<EnrollmentDTO, RefreshToken>(
                refreshToken,
                token => token.RefreshUrl,
                token => token.GetRequiredPostContent());
        }
        catch (TokenDataException ex)
        {
            return await HandleTokenDataException(ex);
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed to refresh access token, exception: '{ex.Message}'");
            return null;
        }
    }

    /// <summary>
    /// Both tokens are saved as JSON, which Initialize reads back with ConvertJsonToObject.
    /// </summary>
    private async Task WriteTokens(RefreshToken refreshToken, AccessToken accessToken)
    {
        await _serviceRegistryProvider.WriteRefreshToken(JsonConvert.SerializeObject(refreshToken));
        await _serviceRegistryProvider.WriteAccessToken(JsonConvert.SerializeObject(accessToken));
        await _logger.LogInfo("Successfull wrote tokens to registry");
    }

    /// <summary>
    /// Initializes the context from the tokens the store now holds and writes the resulting USP
    /// information to the registry. A failure is only logged, so an enrollment that already saved
    /// its tokens still counts as done.
    /// </summary>
    private async ValueTask InitalizeUSPInformationsAsync()
    {
        try
        {
            _cloudStore.Context.Initialize();

            await _serviceRegistryProvider.WriteUSPInformationsAsync(_cloudStore.Context.USPInformations.ToDTO());
        }
        catch (Exception ex)
        {
            _logger.LogError(13003, "Failed initialize enrollment informations, exception: '{ex}'", ex.Message);
        }
    }

    /// <summary>
    /// Only Invalid and Expired reject the token. Valid, and any other status, returns true and
    /// lets the refresh go ahead.
    /// </summary>
    private async ValueTask<bool> CheckRefreshToken(RefreshToken refreshToken)
    {
        var tokenState = await refreshToken.CheckToken();
        var token = refreshToken?.ConvertToJwtObject();

        await _logger.LogInfo($"RefreshToken, status: '{tokenState}', valid from: '{token?.ValidFrom}', vaid to: '{token?.ValidTo}'");

        if (tokenState is TokenStatus.Invalid or TokenStatus.Expired)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Stopping the old timer first means only one retry from this handler is scheduled at a time.
    /// The new timer calls RefreshTokensAsync again after NextConnectTryInSeconds.
    /// </summary>
    private async Task RetryRefreshAsync()
    {
        _delayTimer?.Stop();

        await _logger.LogInfo($"Retying refreshin AccessToken in '{_wsLimits.NextConnectTryInSeconds}' seconds");

        _delayTimer = new Utils.DelayedTimer(async () => { await RefreshTokensAsync(); });
        _delayTimer.Start(_wsLimits.NextConnectTryInSeconds);
    }

    /// <summary>
    /// A missing or rejected refresh token, or an unenrollment reply, goes to the
    /// UnenrollmentManager. A null reply schedules a retry. Otherwise the new tokens go to the
    /// registry and then to the store, and a conversion failure at that stage is only logged,
    /// without a retry.
    /// </summary>
    private async Task RefreshTokensAsync()
    {
        await _logger.LogInfo("Initializing refresh");

        if (CloudContext.RefreshToken == null)
        {
            await _logger.LogError("Failed refresh access token, reason: 'Refresh token is not provided.'");
            await _unenrollmentManager.ManageAsync();
            return;
        }

        if (await CheckRefreshToken(CloudContext.RefreshToken) == false)
        {
            await _logger.LogError("Refresh token is invalid");
            await _unenrollmentManager.ManageAsync();
            return;
        }

        var enrollmentInformations = await GetRefreshAsync(CloudContext.RefreshToken);

        if (enrollmentInformations == null)
        {
            await RetryRefreshAsync();
            return;
        }

        // Message may be null on a normal refresh reply, so it is compared without being
        // dereferenced.
        if (string.Equals(enrollmentInformations.Message, "CLIENT_UNENROLLED"))
        {
            await _logger.LogError("Failed refreshing, reason: 'Client is UNENROLLED!'");

            await _unenrollmentManager.ManageAsync();
            return;
        }

        try
        {
            // The reply is turned into tokens that keep the current token's RefreshUrl.
            var refreshToken = enrollmentInformations.ConvertToRefreshToken(CloudContext.RefreshToken.RefreshUrl);
            var accessToken = enrollmentInformations.ConvertToAccessToken();

            await WriteTokens(refreshToken, accessToken);
            await _cloudStore.SetTokens(refreshToken, accessToken);

            var jsonWebToken = accessToken.ConvertToJwtObject();
            await _logger.LogInfo($"Successfully refreshed access token, valid from: '{jsonWebToken?.ValidFrom}', valid to: '{jsonWebToken?.ValidTo}'");
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed refreshing, reason: '{ex.Message}'");
        }
    }

    /// <summary>
    /// Returns null when the registry read throws; Initialize then uses an empty
    /// USPInformationsDTO.
    /// </summary>
    private USPInformationsDTO? GetUSPInformations()
    {
        try
        {
            return _serviceRegistryProvider.ReadUSPInformations();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(13002, "Failed initializing enrollment informations, exception: '{ex}'", ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Only the second value of the device key pair is used. It is unprotected before use, and any
    /// failure yields an empty string.
    /// </summary>
    private string GetASCPublicKey()
    {
        try
        {
            var (_, ascPublicKey) = _serviceRegistryProvider.ReadDeviceKeys();

            return ascPublicKey!.Unprotect()!;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(13002, "Failed reading asc public key, exception: '{ex}'", ex.Message);
            return string.Empty;
        }
    }

    /// <summary>
    /// Resolves the contract Newtonsoft would use for EnrollmentTokenDTO and collects its
    /// non-ignored JSON names. Any top-level payload property outside that set is rejected. Names
    /// are compared ordinally, so a key that differs from a mapped name only by letter case is
    /// reported as unsupported here, even though the default deserializer would match it.
    /// </summary>
    private static void ValidateTokenSchema(JObject tokenJson)
    {
        var enrollmentTokenContract = (JsonObjectContract)JsonSerializer.CreateDefault()
            .ContractResolver
            .ResolveContract(typeof(EnrollmentTokenDTO));

        var allowedProperties = enrollmentTokenContract.Properties
            .Where(property => !property.Ignored)
            .Select(property => property.PropertyName)
            .ToHashSet(StringComparer.Ordinal);

        var unknownProperties = tokenJson.Properties()
            .Where(property => !allowedProperties.Contains(property.Name))
            .Select(property => property.Name)
            .ToList();

        if (unknownProperties.Count > 0)
        {
            var unknownProperty = string.Join(", ", unknownProperties);
            throw new InvalidOperationException($"Enrollment token contains unsupported properties: '{unknownProperty}'");
        }
    }

    #endregion

    #region PUBLIC METHODS
    /// <summary>
    /// If a client is already active, it is unenrolled before the new profile is applied. The
    /// profile is written to the registry before the server is asked for tokens. On any exception,
    /// the store's profile is set to null; the registry copy written before the failure is not
    /// removed here.
    /// </summary>
    public async Task ApplyEnrollmentProfile(string encodedBas64String)
    {
        if (_applyingEnrollment)
        {
            await _logger.LogInfo("Enrollment is in progress");
            return;
        }

        if (_cloudStore.Context.USPInformations.Active)
        {
            await _unenrollmentManager.ManageAsync();
        }

        _applyingEnrollment = true;

        try
        {
            var jsonWebToken = encodedBas64String.ConvertToJwtObject();

            // EncodedPayload is the JWT's base64url middle segment, decoded here to the JSON
            // claims text.
            var jsonBase64Decoded = jsonWebToken?.EncodedPayload.Base64UrlDecode()
                ?? throw new ArgumentNullException("Jwt enconded payload is null");

            // The schema check runs on the raw JSON before deserializing, because Newtonsoft would
            // otherwise drop unknown properties silently.
            ValidateTokenSchema(JObject.Parse(jsonBase64Decoded));

            var enrollment = jsonBase64Decoded.ConvertJsonToObject<EnrollmentTokenDTO>()
                ?? throw new ArgumentNullException("EnrollmentToken was empty");

            enrollment?.Validate();

            // The original encoded token string goes into the profile together with the decoded
            // fields.
            var enrollmentProfile = enrollment?.ToEnrollmentProfileDTO(encodedBas64String);

            var enrollmentProfileAsJson = JsonConvert.SerializeObject(enrollmentProfile);
            await _serviceRegistryProvider.WriteEntrollmentProfile(enrollmentProfileAsJson);

            await GetNewEnrollment(enrollmentProfile?.ConvertToEnrollmentProfile()!);
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed apply enrollment profile, exception: '{ex.Message}'");
            await _cloudStore.SetEnrollmentProfile(null);
        }
        finally
        {
            _applyingEnrollment = false;
        }
    }

    /// <summary>
    /// The registry reads run before the check. An empty profile means the client is not enrolled,
    /// and the context stays uninitialized. Parse or initialization failures are logged and not
    /// rethrown.
    /// </summary>
    public async void Initialize()
    {
        var enrollmentProfileAsJson = _serviceRegistryProvider.ReadEnrollmentProfile();
        var refreshTokenAsJson = _serviceRegistryProvider.ReadRefreshToken();
        var accessTokenAsJson = _serviceRegistryProvider.ReadAccessToken();
        var uspInformations = GetUSPInformations();
        var ascPublicKey = GetASCPublicKey();

        if (string.IsNullOrEmpty(enrollmentProfileAsJson))
        {
            return;
        }

        try
        {
            var enrollmentProfile = enrollmentProfileAsJson.ConvertJsonToObject<EnrollmentProfile>()!;
            var refreshToken = refreshTokenAsJson.ConvertJsonToObject<RefreshToken>()!;
            var accessToken = accessTokenAsJson.ConvertJsonToObject<AccessToken>()!;

            _cloudStore.InitializeCloudContext(enrollmentProfile, refreshToken, accessToken);
            // A missing USP record is replaced by an empty DTO, so the context always receives an
            // object.
            _cloudStore.Context.Initialize(ascPublicKey, uspInformations ?? new USPInformationsDTO() );
        }
        catch (Exception ex)
        {
            await _logger.LogError($"Failed initializing cloud context, exception: '{ex.Message}'");
        }
    }

    /// <summary>
    /// Only detaches the token status handler.
    /// </summary>
    public ValueTask Dispose()
    {
        UnregisterEvents();
        return ValueTask.CompletedTask;
    }
    #endregion
}
