/*
 * Asks the update server for the newest version and compares it with the installed one, reporting
 * outcomes through the updater store and two events. GetUpdateVersionAsync validates the
 * configured URL and its certificates. It then fetches a VERSION file under a path keyed by the
 * installed installer's checksum and turns every failure into the error event and a null result.
 * CompareVersions sets the status and message, and when the server version is newer it also stores
 * the update version.
 */
using System.Net.Http;
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Stores;

namespace Solvelia.AutoUpdater.Core.Services.Versions;

internal class VersionService : ServiceBase, IVersionService
{
    private readonly UpdaterStore _updaterStore;
    public event Action? UpToDateEvent;
    public event Action? VersionCheckErrorEvent;

    public VersionService(ConfigurationStore configurationStore, UpdaterStore updatertore)
        : base(updatertore, configurationStore)
    {
        _updaterStore = updatertore;
    }


    private void OnUpdateAvaliable(string msg)
    {
        _updaterStore.SetLastMessage(msg);
        _updaterStore.SetCurrentUpdaterStatus(UpdaterStatus.UpdateAvaliable);
    }

    private void OnUpToDate(string msg)
    {
        _updaterStore.SetLastMessage(msg);
        _updaterStore.SetCurrentUpdaterStatus(UpdaterStatus.UpToDate);

        UpToDateEvent?.Invoke();
    }

    private void OnVersionCheckError(string msg)
    {
        _updaterStore.SetLastMessage(msg);
        _updaterStore.SetCurrentUpdaterStatus(UpdaterStatus.Error);
        VersionCheckErrorEvent?.Invoke();
    }

    public async Task<Version?> GetUpdateVersionAsync()
    {
        IEnumerable<string?>? headers = null!;
        // The installer checksum is part of the request path, so no URL can be built without it.
        if (InstalledAppContext is null || string.IsNullOrEmpty(InstalledAppContext?.CurrentInstallerChecksum))
        {
            OnVersionCheckError("Couldn't get current installed setup checksum.");
            return null;
        }

        try
        {
            // A fresh source per call; the same token limits both certificate validation and the
            // GET to DownloadTimeout seconds.
            Cts = new CancellationTokenSource();
            Cts.CancelAfter(TimeSpan.FromSeconds(Configurations.DownloadTimeout));

            UpdateUrl.ValidateUrl(Configurations.HttpAllowed);
            await UpdateUrl.ValidateUrlCertificatesAsync(Configurations.HttpAllowed, InstalledAppContext, Cts.Token);

            string url = CreateUri(InstalledAppContext.CurrentInstallerChecksum, "VERSION").ToString();

            using (HttpClient httpClient = CreateHttpClient(InstalledAppContext))
            {
                using (HttpResponseMessage response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseContentRead, Cts.Token))
                {
                    // Headers are read before EnsureSuccessStatusCode throws, so the
                    // HttpRequestException handler can build its message from them.
                    headers = response.Headers.GetHeaderValues();
                    response.EnsureSuccessStatusCode();

                    // The body must parse as a version string; a format error is caught by the
                    // general handler.
                    return new Version(await response.Content.ReadAsStringAsync());
                }
            }
        }
        catch (HttpRequestException ex)
        {
            string? headerValue = headers!.ConvertHeaderValueToString(ex);
            OnVersionCheckError($"Update server: '{headerValue}'");
            return null;
        }
        catch (TaskCanceledException)
        {
            // Cancellation by the token's timeout lands here, so the message cites the configured
            // number of seconds.
            OnVersionCheckError($"Failed to get version from update server, reason: " +
                $"Failed receiving response within '{Configurations.DownloadTimeout}' seconds.");
            return null;
        }
        catch (Exception ex)
        {
            OnVersionCheckError($"Faild get version from update server, exception:' {ex.Message}'");
            return null;
        }
    }

    public bool CompareVersions(Version version)
    {

        // Returns true only when the server version is newer; false means either up to date or an
        // error, told apart by the event that was raised.
        if (string.IsNullOrEmpty(InstalledVersion))
        {
            OnVersionCheckError($"Couldn't find installed client.");
            return false;
        }

        if (string.IsNullOrEmpty(InstalledVersion))
        {
            OnVersionCheckError("Could not read local client version.");
            return false;
        }

        var installedVersion = new Version(InstalledVersion);


        var isUpToDate = installedVersion >= version;

        if (isUpToDate)
        {
            OnUpToDate("Everythink is up-to-date.");
            return false;
        }
        
        // The version is stored before the status changes to UpdateAvaliable.
        _updaterStore.SetUpdateVersion(version.ToString());
        OnUpdateAvaliable("Update is avaliable.");

        return true;
    }
}
