/*
 * Shared base for cloud job commands. It reads the access token from the cloud store's context and
 * posts JSON job responses or error messages through a job service created for each send. It
 * records handled commands in the cloud store and keeps one timeout timer per instance. A subclass
 * that waits on an event calls StartTimeouter before waiting and StopTimeouter once the event
 * arrives, so the timeout action runs only when the event is late. Connection lookups swallow
 * store exceptions and turn them into false, a (false, null) pair or an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.Versioning;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.ValueObjects;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models;
using Solvelia.SSLVPN.Worker.Stores;
using Solvelia.SSLVPN.Worker.Utils;
using Solvelia.SSLVPN.Cloud.Services;

namespace Solvelia.SSLVPN.Worker.CloudCommands;

[SupportedOSPlatform("Windows")]
internal abstract class BaseCloudCommand
{
    /// <summary>
    /// Seconds the timer waits before running the timeout action; the same value applies to every
    /// subclass.
    /// </summary>
    protected const int TIMEOUT_IN_SECONDS = 20;
    private readonly IServiceLogger _logger;
    private readonly CloudStore _cloudStore;
    private readonly ConnectionStore _connectionStore;
    /// <summary>
    /// Replaced on each StartTimeouter call, so StopTimeouter reaches only the most recently
    /// started timer.
    /// </summary>
    private DelayedTimer? _delayedTimer;

    /// <summary>
    /// Null until the cloud context holds a token; SendJobResponse throws in that case, while
    /// SendJobError only logs and returns.
    /// </summary>
    protected AccessToken? AccessToken => _cloudStore.Context.AccessToken;

    protected BaseCloudCommand(IServiceLogger serviceLogger, CloudStore cloudStore, ConnectionStore connectionStore)
    {
        _logger = serviceLogger;
        _cloudStore = cloudStore;
        _connectionStore = connectionStore;
    }

    protected void StartTimeouter(Func<Task> timeoutAction)
    {
        // The lambda is async void, so an exception from timeoutAction is not caught by this
        // class.
        _delayedTimer = new DelayedTimer(async void () => { await timeoutAction(); });
        _delayedTimer.Start(TIMEOUT_IN_SECONDS);
    }

    protected void StopTimeouter()
    {
        _delayedTimer?.Stop();
    }

    protected async ValueTask UpdateCloudCommandAsync(JobReceivedDTO jobReceivedDTO)
    {
        if (jobReceivedDTO == null)
        {
            await _logger.LogWarning("Failed update cloud context, reason: 'Job object is (null).'");
            return;
        }

        // A null job only logs a warning; otherwise the job's command string is stored with false
        // and the local time.
        await _cloudStore.UpdateCloudCommandAsync(
            jobReceivedDTO.GetCommandString(), false, DateTime.Now
        );
    }

    protected async ValueTask UpdateUSPInformationsAsync(string publicKey)
    {
        await _cloudStore.UpdatePublicKeyAsync(publicKey);
    }

    /// <summary>
    /// The response is serialized with Newtonsoft.Json and posted as UTF-8 application/json
    /// content; unlike SendJobError, a missing token throws and send failures propagate to the
    /// caller.
    /// </summary>
    protected async Task SendJobResponse<TDto>(TDto response, NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
    {
        if (AccessToken == null)
        {
            throw new ArgumentException("AccessToken");
        }

        using var jobService = JobServiceFactory.CreateJobService();
        var jsonString = JsonConvert.SerializeObject(response);

        await _logger.LogInfo($"Sending response, job: '{jobReceivedDTO.GetCommandString()}'");

        await jobService.SendJobAsync(notifyDTO, AccessToken,
            new StringContent(jsonString, Encoding.UTF8, "application/json")
        ).ConfigureAwait(false);
    }

    /// <summary>
    /// A missing token, notify or job only logs a warning, and any exception from the job service
    /// is logged instead of thrown, so callers in catch blocks and timeout handlers are not
    /// interrupted again here.
    /// </summary>
    protected async Task SendJobError(NotifyDTO? notifyDTO, JobReceivedDTO? jobReceivedDTO, string message)
    {
        if (AccessToken == null || notifyDTO == null || jobReceivedDTO == null)
        {
            await _logger.LogWarning("Failed send job error, reason: 'AccessToken or notify or job object is (null).'");
            return;
        }

        try
        {
            using var jobService = JobServiceFactory.CreateJobService();

            await jobService.SendJobErrorAsync(
                notifyDTO, jobReceivedDTO, AccessToken, message
            ).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            await _logger.LogWarning($"Failed send job error, exception: '{ex.Message}'");
        }
    }

    /// <summary>
    /// Any exception from the store reads as false, so a failed check looks the same as a
    /// connection that is not progressing.
    /// </summary>
    protected async Task<bool> LookForStatusAsync(string connectionId)
    {
        try
        {
            return await _connectionStore.ConnectionProgressing(connectionId);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Key reports whether the lookup ran without throwing, not whether a connection was found;
    /// Value can still be null when Key is true.
    /// </summary>
    protected KeyValuePair<bool, Connection?> SearchInSystemConnections(string connectionId)
    {
        try
        {
            var connection = _connectionStore.FindConnectionById(connectionId);
            return new KeyValuePair<bool, Connection?>(true, connection);
        }
        catch
        {
            return new KeyValuePair<bool, Connection?>(false, null);
        }
    }

    /// <summary>
    /// Where is deferred, so only exceptions from GetSystemConnections itself are caught here; the
    /// filter runs when the caller enumerates.
    /// </summary>
    protected IEnumerable<Connection> GetCloudControlledConnections()
    {
        try
        {
            return _connectionStore.GetSystemConnections()
                  .Where((connection) => connection.IsCloudControlled);
        }
        catch
        {
            return [];
        }
    }
}
