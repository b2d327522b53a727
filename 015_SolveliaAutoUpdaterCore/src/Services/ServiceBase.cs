/*
 * Gives every service a shared view of the two stores. Configuration values and updater state are
 * read through properties that go to the stores on each access, so derived classes see current
 * values rather than copies. It also builds the HTTP client with the headers required by the
 * installed app context, and forms download URIs of the form base/checksum/file.
 */
using System.Net.Http;
using Solvelia.AutoUpdater.Core.Extensions;
using Solvelia.AutoUpdater.Core.Models;
using Solvelia.AutoUpdater.Core.Stores;

namespace Solvelia.AutoUpdater.Core.Services;

internal abstract class ServiceBase
{
    private readonly UpdaterStore _updaterStore;
    private readonly ConfigurationStore _configurationStore;

    protected string UpdateUrl
        => _configurationStore.UpdateConfigurations.UpdateUrl;
    protected string InstalledVersion
        => _configurationStore.InstalledVersion;
    protected UpdateConfigurations Configurations
        => _configurationStore.UpdateConfigurations;
    /// <summary>
    /// Null-forgiving only: the store can still hold null until SetInstalledAppContext is called,
    /// which is why VersionService checks it.
    /// </summary>
    protected InstalledAppContext InstalledAppContext
        => _updaterStore.InstalledAppContext!;
    /// <summary>
    /// Belongs to each service instance; each operation that needs a timeout replaces it with a
    /// fresh source.
    /// </summary>
    protected CancellationTokenSource? Cts 
    { get; set; }
    protected string WorkingDir
        => _updaterStore.WorkingDir;
    protected string DownloadedInstallerPath
        => _updaterStore.DownloadedInstallerPath;
    protected string DownloadedUpdateDataPath
        => _updaterStore.DownloadedUpdateDataPath;
    public UpdaterStatus CurrentUpdaterStatus 
        => _updaterStore.CurrentUpdaterStatus;

    public UpdateData UpdateData
        => GetUpdateData();

    public string UpdateVersion
        => _updaterStore.UpdateVersion;

    protected ServiceBase(UpdaterStore updaterStore,
        ConfigurationStore configurationStore)
    {
        _updaterStore = updaterStore;
        _configurationStore = configurationStore;
    }

    /// <summary>
    /// Falls back to an empty file list with zero, so callers never receive null.
    /// </summary>
    private UpdateData GetUpdateData()
        => _updaterStore.UpdateData ?? new(Enumerable.Empty<DownloadFile>(), 0);

    public static HttpClient CreateHttpClient(InstalledAppContext installedAppContext)
    {
        if (installedAppContext is null)
            throw new ArgumentNullException(nameof(installedAppContext));

        return new HttpClient().AddRequiredHeaders(installedAppContext);
    }

    public Uri CreateUri(string checksum, string fileName)
    {
        string url = UpdateUrl;

        if (url.EndsWith("/"))
            url = UpdateUrl.TrimEnd('/');

        return new Uri($"{url}/{checksum}/{fileName}");
    }
}
