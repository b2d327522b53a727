using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Solvelia.SSLVPN.Core.Aggregates;
using Solvelia.SSLVPN.Core.Exceptions;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Delegates;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.Navigators;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;
using OperationException = Solvelia.SSLVPN.Core.Exceptions.OperationException;

namespace Solvelia.SSLVPN.Gui.Pages.OTP;

/// <summary>
/// Viewmodel to manage <see cref="OTPModalControl"/>
/// </summary>
internal class OTPModalControlVm : VmBase
{
    #region fields

    private readonly HomePageState _homePageState;
    private readonly ConnectionObject _connectionObject;
    private readonly INavigator _errorMessageModalNavigator;

    /// <summary>
    /// Null before the timer starts and after StopTimer.
    /// </summary>
    private DispatcherTimer? _timer;

    private string _errorMessage = string.Empty;

    /// <summary>
    /// Minutes. TimeSpan.FromMinutes(2) gives 120 seconds before auto submit.
    /// </summary>
    private const int TIMEOUT_TIME = 2;

    #endregion fields

    #region properties

    /// <summary>
    /// Gets or sets the OTP inputs in an array.
    /// </summary>
    public string[] OTPInput { get; set; } = new string[6];

    /// <summary>
    /// Gets the stored <see cref="ConnectionObject"/>.
    /// </summary>
    private ConnectionObject? ConnectionObject => _connectionObject;

    /// <summary>
    /// Gets the <see cref="Models.Connection"/> from <see cref="ConnectionObject"/>.
    /// </summary>
    public Connection? Connection => ConnectionObject?.Connection;

    #region localize

    /// <summary>
    /// Gets the title text.
    /// </summary>
    public string TitleText => _connectionObject?.Connection.Name.ToString() ?? "";

    /// <summary>
    /// Gets the description text.
    /// </summary>
    public string DescriptionText => ApplicationResourceExtension.GetString("OTPSubmitDescriptionText");

    /// <summary>
    /// Gets the error message.
    /// </summary>
    public string ErrorMessage => _errorMessage;

    #endregion localize

    /// <summary>
    /// The command used to close page.
    /// </summary>
    public ICommand CloseCommand { get; }

    /// <summary>
    /// The command used to submit otp.
    /// </summary>
    public ICommand SubmitCommand { get; }

    #endregion properties

    #region constructor

    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="homePageState">Injected <see cref="HomePageState"/>.</param>
    /// <param name="connectionObject">Injected <see cref="ConnectionObject"/>.</param>
    /// <param name="errorMessageModalNavigator">Injected <see cref="INavigator"/>.</param>
    /// <param name="createCloseCommand">Delegate used to create command.</param>
    /// <param name="createSubmitCommand">Delegate used to create command.</param>
    public OTPModalControlVm(HomePageState homePageState,
                             ConnectionObject connectionObject,
                             CreateCommand<OTPModalControlVm> createCloseCommand,
                             CreateCommand<OTPModalControlVm> createSubmitCommand,
                             INavigator errorMessageModalNavigator)
    {
        _homePageState = homePageState;
        _connectionObject = connectionObject;
        _errorMessageModalNavigator = errorMessageModalNavigator;

        // Both commands share ExceptionCallback, so a failure from either one lands in the error
        // modal.
        CloseCommand = createCloseCommand(this, ExceptionCallback);
        SubmitCommand = createSubmitCommand(this, ExceptionCallback);

        // Started in the constructor, so the two minutes count from creation of the view model,
        // not from when the dialog is shown.
        StarteAutoSubmit();
    }

    #endregion constructor

    #region methods

    /// <summary>
    /// Starts the auto submit timeout timer.
    /// </summary>
    private void StarteAutoSubmit()
    {
        try
        {
            // ContextIdle lets pending input and rendering run before the tick.
            // Application.Current.Dispatcher ties the tick to the UI thread whichever thread
            // builds this object.
            _timer = new DispatcherTimer(TimeSpan.FromMinutes(TIMEOUT_TIME),
                                         DispatcherPriority.ContextIdle,
                                         SendOnTimeout,
                                         Application.Current.Dispatcher);
            _timer.Start();
        }
        catch (Exception)
        {
            // emty
        }
    }

    /// <summary>
    /// Calls the <see cref="SubmitCommand"/> on timer expired.
    /// </summary>
    private void SendOnTimeout(object sender,
                               EventArgs args)
    {
        // A DispatcherTimer repeats until stopped. Stopping first makes the timeout submit exactly
        // once.
        StopTimer();
        SubmitCommand?.Execute(this);
    }

    /// <summary>
    /// Stops the registered timer.
    /// </summary>
    private void StopTimer()
    {
        _timer?.Stop();
        // Clearing the field makes later StopTimer calls, such as from Dispose after a timeout, do
        // nothing.
        _timer = null;
    }

    /// <summary>
    /// Callback method to close the command and handle exception.
    /// </summary>
    /// <param name="ex">Injected <see cref="Exception"/></param>
    private async void ExceptionCallback(Exception ex)
    {
        // Non-OperationException errors show the common failure text with the exception message.
        // OperationException errors show the text for their own error code.
        if (ex is not OperationException operationException)
        {
            // The error is stored before Navigate, because the error modal reads the error type
            // while it is being built.
            await _homePageState.SetErrorAsync(errorType: ErrorTypes.ERROR_FAILURE,
                                               message: ApplicationResourceExtension.GetErrorString(code: ErrorCode.INTERNAL_ERROR,
                                                                                                    parameter: ex.Message));
            _errorMessageModalNavigator.Navigate();
            return;
        }

        await _homePageState.SetErrorAsync(errorType: ErrorTypes.ERROR_FAILURE,
                                           message: ApplicationResourceExtension.GetErrorString(code: operationException.ErrorCode));
        _errorMessageModalNavigator.Navigate();
    }

    /// <inheritdoc />
    public override void Dispose()
    {
        // Stops the timer so a closed dialog can never auto submit.
        StopTimer();
        // Sets every digit entry to null so the entered code is not kept in this array.
        Array.Clear(OTPInput,
                    0,
                    OTPInput.Length);

        base.Dispose();
    }

    #endregion methods
}
