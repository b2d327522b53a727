using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.States;

namespace Solvelia.SSLVPN.Gui.Pages.Modals;

/// <summary>
/// Base VM to build modals.
/// </summary>
internal class VmModalBase : VmBase
{
    #region fields

    private readonly StateBase _stateBase;

    #endregion fields

    #region properties

    /// <summary>
    /// Gets the error title.
    /// </summary>
    public string ErrorTitle => _stateBase.ErrorType switch
    {
        ErrorTypes.ERROR_SUCCESS => ApplicationResourceExtension.GetString("ERROR_SUCCESS"),
        ErrorTypes.ERROR_WARNING => ApplicationResourceExtension.GetString("ERROR_WARNING"),
        ErrorTypes.ERROR_FAILURE => ApplicationResourceExtension.GetString("ERROR_FAILURE"),
        _ => ApplicationResourceExtension.GetString("ERROR_UNKNOWN")
    };

    /// <summary>
    /// Gets the error type.
    /// </summary>
    public ErrorTypes ErrorTypeContent => _stateBase.ErrorType;

    /// <summary>
    /// Gets the error message.
    /// </summary>
    public string ErrorMessage => _stateBase.ErrorMessage;

    #endregion properties

    #region constructor

    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="stateBase">Injected <see cref="StateBase"/>.</param>
    public VmModalBase(StateBase stateBase)
    {
        _stateBase = stateBase;
    }

    #endregion constructor
}
