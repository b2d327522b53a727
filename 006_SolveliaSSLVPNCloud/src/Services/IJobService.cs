/*
 * Contract for fetching a job with an access token and a notification, posting a job's result as
 * HTTP content, and reporting a failure message for a job that was received. It extends
 * IDisposable, so callers must dispose implementations.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.ValueObjects;

namespace Solvelia.SSLVPN.Cloud.Services;

public interface IJobService : IDisposable
{
    Task<JobReceivedDTO> GetJobAsync(AccessToken token, NotifyDTO notifyDTO);

    Task SendJobAsync(NotifyDTO notifyDTO, AccessToken accessToken, HttpContent httpContent);

    Task SendJobErrorAsync(NotifyDTO notifyDTO,
                           JobReceivedDTO jobReceivedDTO,
                           AccessToken accessToken,
                           string message);
}
