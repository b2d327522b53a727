/*
 * Holds the service's in-memory cloud state and announces each change through a parameterless
 * event. That state is the CloudContext (enrollment profile and token, refresh and access tokens,
 * connection and last-command details, public key), the WebSocket state and the last client
 * response. Every setter changes the state synchronously, invokes its event on the caller's thread
 * before returning, and then hands back an already-completed ValueTask. Listeners read the new
 * values back through the exposed properties.
 */
using Solvelia.SSLVPN.Enumerations.Cloud;
using Solvelia.SSLVPN.Models.Cloud;
using Solvelia.SSLVPN.Models.Responses;
using Solvelia.SSLVPN.Worker.Aggregates;
using System.Net.WebSockets;
using Solvelia.SSLVPN.Cloud.Enumerations;
using Solvelia.SSLVPN.Cloud.ValueObjects;

namespace Solvelia.SSLVPN.Worker.Stores;

internal class CloudStore
{
    /// <summary>
    /// Replaced whole by InitializeCloudContext and ResetEnrollmentContextAsync, so anyone holding
    /// an earlier Context reference keeps the old object.
    /// </summary>
    private CloudContext _cloudContext = new();
    internal CloudContext Context => _cloudContext;

    private WebSocketState _webSocketState;
    internal WebSocketState WebSocketState => _webSocketState;

    private ClientResponse _lastClientResponse = new();
    internal ClientResponse ClientResponse => _lastClientResponse;

    internal event Action? EnrollmentProfileChanged;
    internal event Action? EnrollmentApplyFailed;
    internal event Action? TokensSuccessfullyApplied;
    internal event Action? WebSocketStateChanged;
    internal event Action? AccessTokenStatusChanged;
    internal event Action? CloudStatusChanged;
    internal event Action? CloudCommandExecuted;
    internal event Action? EnrollmentReset;

    /// <summary>
    /// Raises no event. The enrollment token is taken from the profile, or left null when the
    /// profile is null, and connection and last-command details start from CloudContext defaults.
    /// </summary>
    internal void InitializeCloudContext(EnrollmentProfile? enrollmentProfile, RefreshToken? refreshToken, AccessToken? accessToken)
    {
        _cloudContext = new CloudContext
        {
            EnrollmentProfile = enrollmentProfile,
            EnrollmentToken = enrollmentProfile?.GetEnrollmentToken(),
            RefreshToken = refreshToken,
            AccessToken = accessToken
        };
    }

    internal ValueTask SetEnrollmentProfile(EnrollmentProfile enrollmentProfile)
    {
        // A null profile leaves the stored profile and token untouched and only raises
        // EnrollmentApplyFailed.
        if (enrollmentProfile == null)
        {
            EnrollmentApplyFailed?.Invoke();
            return ValueTask.CompletedTask;
        }

        _cloudContext.EnrollmentProfile = enrollmentProfile;
        _cloudContext.EnrollmentToken = enrollmentProfile.GetEnrollmentToken();
        EnrollmentProfileChanged?.Invoke();
        return ValueTask.CompletedTask;
    }

    internal ValueTask SetTokens(RefreshToken refreshToken, AccessToken accessToken)
    {
        // Both tokens are replaced and the event raised even when the values are unchanged.
        _cloudContext.RefreshToken = refreshToken;
        _cloudContext.AccessToken = accessToken;
        TokensSuccessfullyApplied?.Invoke();
        return ValueTask.CompletedTask;
    }

    internal ValueTask SetAccessTokenStatus(TokenStatus tokenStatus)
    {
        // Fires only on a real change: Valid to Valid raises nothing, and with no access token the
        // new status is dropped without an event.
        if (_cloudContext?.AccessToken != null && _cloudContext.AccessToken.TokenStatus != tokenStatus)
        {
            _cloudContext.AccessToken.TokenStatus = tokenStatus;
            AccessTokenStatusChanged?.Invoke();
        }

        return ValueTask.CompletedTask;
    }

    internal ValueTask SetWebSocketState(WebSocketState webSocketState)
    {
        // Same dedup rule as the token status, so repeated Open reports raise
        // WebSocketStateChanged once.
        if (_webSocketState != webSocketState)
        {
            _webSocketState = webSocketState;
            WebSocketStateChanged?.Invoke();
        }

        return ValueTask.CompletedTask;
    }

    internal ValueTask UpdateCloudConnectionAsync(DateTime startTime, CloudStatus cloudStatus, string endpoint)
    {
        // Unlike the state setters, this and the two following update methods raise
        // CloudStatusChanged even when the values are unchanged.
        _cloudContext.ConnectionInformations.Start = startTime;
        _cloudContext.ConnectionInformations.Status = cloudStatus;
        _cloudContext.ConnectionInformations.Endpoint = endpoint;

        CloudStatusChanged?.Invoke();
        return ValueTask.CompletedTask;
    }

    internal ValueTask UpdateCloudCommandAsync(string lastCloudCommand, bool isError, DateTime executionTime)
    {
        // The time is kept as text through ToString, so its format follows the current culture.
        _cloudContext.LastCommand = new LastCloudCommand()
        {
            Name = lastCloudCommand,
            IsError = isError,
            ExecutionTime = executionTime.ToString()
        };

        // Command updates share CloudStatusChanged with connection and public-key updates.
        // CloudCommandExecuted is raised only by SetLastClientResponse.
        CloudStatusChanged?.Invoke();
        return ValueTask.CompletedTask;
    }

    internal ValueTask UpdatePublicKeyAsync(string publicKey)
    {
        _cloudContext.USPInformations.ASCPublicKey = publicKey;

        CloudStatusChanged?.Invoke();
        return ValueTask.CompletedTask;
    }

    internal ValueTask SetLastClientResponse(ClientResponse clientResponse)
    {
        _lastClientResponse = clientResponse;
        CloudCommandExecuted?.Invoke();
        return ValueTask.CompletedTask;
    }

    internal ValueTask ResetEnrollmentContextAsync()
    {
        // Clears the profile, tokens, connection details and last command, while the WebSocket
        // state and last client response survive because they live outside the context.
        _cloudContext = new CloudContext();
        EnrollmentReset?.Invoke();
        return ValueTask.CompletedTask;
    }
}
