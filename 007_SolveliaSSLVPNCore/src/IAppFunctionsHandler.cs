using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.EventArguments;
using Solvelia.SSLVPN.Profiles;

namespace Solvelia.SSLVPN.Core;

/// <summary>
/// Profile, enrollment, cloud status, update and startup functions of the client.
/// </summary>
public interface IAppFunctionsHandler
{
    public event Action<EnrollmentArgs>? EnrollmentSucceed;
    public event Action<EnrollmentArgs>? EnrollmentFailed;
    public event Action? EnrollmentProcessExited;
    public event Action<UpdaterStatusArgs>? UpdateAvailable;
    public event Action<CloudConnectionArgs>? CloudStatusChanged;
    public event Action? ProfileLoaded;
    public event Action? ProfileChanged;
    public event Action<CloudConnectionArgs>? UnenrollmentApplied;

    public Profile? Profile { get; }

    public ValueTask LoadProfileAsync();
    public Task RegisterInStartupAsync(bool isChecked);
    public Task ApplyEnrollmentTokenAsync(string tokenString, bool force);
    public Task GetServiceLogDataAsync();
    public void SetProfileAsync(Profile profile);
    public void ApplyUnenrollment(CloudConnectionArgs args);
    public void InvokeCloudStatusChanged(CloudConnectionArgs args);
    public void SetEnrollment(EnrollmentArgs args);
    public void InvokeNetworkChanged(NetworkConnectivity connectivity);
    public void SetUpdaterStatus(UpdaterStatusArgs args);
    public Task StartUpdate();
    public Task UpdateCanceled();
}
