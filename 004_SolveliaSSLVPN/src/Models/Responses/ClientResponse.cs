using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Models.Responses;

/// <summary>
/// The client's answer to a command the service sent it, e.g. whether a profile was applied.
/// </summary>
public class ClientResponse
{
    public ClientResponse()
    {
    }

    public ClientResponse(CommandTypes command, bool isError, ErrorCode errorCode)
    {
        Command = command;
        IsError = isError;
        ErrorCode = errorCode;
    }

    /// <summary>
    /// An error answer carrying the exception's message.
    /// </summary>
    public ClientResponse(CommandTypes command, bool isError, Exception exception)
    {
        Command = command;
        IsError = isError;
        ErrorCode = ErrorCode.INTERNAL_ERROR;
        ErrorMessage = exception.Message;
    }

    /// <summary>
    /// The command answered.
    /// </summary>
    public CommandTypes Command { get; set; }
    public bool IsError { get; set; }
    public ErrorCode ErrorCode { get; set; }
    public string ErrorMessage { get; set; } = string.Empty;
}
