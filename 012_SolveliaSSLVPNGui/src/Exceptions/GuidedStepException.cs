using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Gui.Exceptions;

/// <summary>
/// Rejects the input of a guided step; the error code gives the text shown to the user.
/// </summary>
public class GuidedStepException : Exception
{
    public ErrorCode Error { get; }

    public GuidedStepException(ErrorCode error)
        : base(error.ToString())
    {
        Error = error;
    }
}
