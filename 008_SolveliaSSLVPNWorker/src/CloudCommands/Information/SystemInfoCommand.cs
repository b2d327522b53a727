using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.SystemInformation;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Worker.Local;
using Solvelia.SSLVPN.Worker.Mappers;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.Worker.CloudCommands.Information;

/// <summary>
/// Gathers the current system information and replies with status 200 and the information; when
/// gathering does not finish within the timeout, the job fails.
/// </summary>
[SupportedOSPlatform("Windows")]
internal class SystemInfoCommand : BaseCloudCommand, ICloudCommand
{
    private readonly IServiceLogger _logger;
    private readonly ServiceStore _serviceStore;
    private readonly SystemInformationProvider _systemInformationProvider;

    public SystemInfoCommand(IServiceLogger serviceLogger, ServiceStore serviceStore, CloudStore cloudStore,
        ConnectionStore connectionStore, SystemInformationProvider systemInformationProvider)
        : base(serviceLogger, cloudStore, connectionStore)
    {
        _logger = serviceLogger;
        _serviceStore = serviceStore;
        _systemInformationProvider = systemInformationProvider;
    }

    public async Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
    {
        var gathered = new TaskCompletionSource();
        void OnInformationGathered() => gathered.TrySetResult();

        _systemInformationProvider.InformationGathered += OnInformationGathered;
        try
        {
            _systemInformationProvider.GatherDynamicInformationTask();
            if (await Task.WhenAny(gathered.Task, Task.Delay(TimeSpan.FromSeconds(TIMEOUT_IN_SECONDS))) != gathered.Task)
            {
                throw new TimeoutException("SYSTEM_INFO_TIMEOUT");
            }
        }
        finally
        {
            _systemInformationProvider.InformationGathered -= OnInformationGathered;
        }

        await _logger.LogInfo("Sending system informations");
        SystemInformationDTO information = SystemContextMapper.Map(_serviceStore.SystemInformation, _serviceStore.UpdateData);
        var jobResponseDTO = new JobResponseDTO<SystemInformationDTO>(jobReceivedDTO, information)
        {
            Status = 200
        };

        await SendJobResponse(jobResponseDTO, notifyDTO, jobReceivedDTO);
        await UpdateCloudCommandAsync(jobReceivedDTO);
    }
}
