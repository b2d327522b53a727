using System.Net;

namespace Solvelia.SSLVPN.Cloud.Exceptions;

/// <summary>
/// Thrown when the cloud answers a token request with an error status. Message holds the
/// ServerErrorType name the answer carries (such as CLIENT_UNENROLLED), else the reason phrase.
/// </summary>
public class TokenDataException : Exception
{
    public HttpStatusCode Code { get; }
    public string Content { get; }

    public TokenDataException(HttpStatusCode code, string content, string message) : base(message)
    {
        Code = code;
        Content = content;
    }
}
