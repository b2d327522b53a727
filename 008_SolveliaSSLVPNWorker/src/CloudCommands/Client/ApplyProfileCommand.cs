/*
 * Applies a profile pushed as a cloud job. Execute deserializes the payload and maps it to a
 * profile, which it writes through the registry provider. It then merges the profile into the
 * current system settings and sets or clears autostart. When a client is connected, the profile is
 * also forwarded over the pipe. If every earlier step succeeds, a 200 reply is sent and the cloud
 * command is updated. The job and notify objects are kept in fields so the command-executed
 * handler can reply later with them.
 */
using Newtonsoft.Json;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs;
using Solvelia.SSLVPN.Cloud.DTOs.Jobs.Profiles;
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Logging.Loggers;
using Solvelia.SSLVPN.Models.Settings;
using Solvelia.SSLVPN.Profiles.Enumerations;
using Solvelia.SSLVPN.RegistryProviders;
using Solvelia.SSLVPN.Worker.Handler;
using Solvelia.SSLVPN.Worker.Mappers;
using Solvelia.SSLVPN.Worker.Stores;
using System.Runtime.Versioning;
using static System.Environment;

namespace Solvelia.SSLVPN.Worker.CloudCommands.Client
{
    [SupportedOSPlatform("Windows")]
    internal class ApplyProfileCommand : BaseCloudCommand, ICloudCommand
    {
        private readonly IServiceLogger _serviceLogger;
        private readonly IServiceRegistryProvider _serviceRegistryProvider;
        private readonly ServiceStore _serviceStore;
        private readonly CloudStore _cloudStore;
        private readonly AsyncPipeHandler _asyncPipeHandler;
        /// <summary>
        /// Set by Execute; OnCloudCommandExecuted logs an error and sends nothing while either this
        /// or _notifyDTO is still null.
        /// </summary>
        private JobReceivedDTO? _jobReceivedDTO;
        private NotifyDTO? _notifyDTO;

        public ApplyProfileCommand(IServiceLogger serviceLogger,
            IServiceRegistryProvider serviceRegistryProvider,
            ServiceStore serviceStore,
            CloudStore cloudStore,
            ConnectionStore connectionStore,
            AsyncPipeHandler asyncPipeHandler) : base(serviceLogger, cloudStore, connectionStore)
        {
            _serviceLogger = serviceLogger;
            _serviceRegistryProvider = serviceRegistryProvider;
            _serviceStore = serviceStore;
            _asyncPipeHandler = asyncPipeHandler;
            _cloudStore = cloudStore;
        }
        /// <summary>
        /// Executed commands of any other type return before the unsubscription, so unrelated
        /// commands leave this handler attached until a CMD_APPLY_PROFILE one arrives.
        /// </summary>
        private async void OnCloudCommandExecuted()
        {
            if (_cloudStore.ClientResponse.Command != CommandTypes.CMD_APPLY_PROFILE)
            {                
                return;
            }

            _cloudStore.CloudCommandExecuted -= OnCloudCommandExecuted;

            if (_notifyDTO is null || _jobReceivedDTO is null)
            {
                await _serviceLogger.LogError("Failed sending profile response, reason: 'Notify or job is (null).'");
                return;
            }

            StopTimeouter();
            await SendSuccessResponseAsync(_jobReceivedDTO, _notifyDTO);
        }

        /// <summary>
        /// The success reply is a JobErrorDTO carrying the PROFILE_APPLY marker, wrapped with
        /// status 200. It is sent before the cloud command update, and an exception while sending
        /// skips the update.
        /// </summary>
        private async Task SendSuccessResponseAsync(JobReceivedDTO jobReceivedDTO, NotifyDTO notifyDTO)
        {
            var jobErrorDTO = new JobErrorDTO { Message = "PROFILE_APPLY" };

            var jobResponseDTO = new JobResponseDTO<JobErrorDTO>(jobReceivedDTO, jobErrorDTO)
            {
                Status = 200
            };

            await SendJobResponse(jobResponseDTO, notifyDTO, jobReceivedDTO);
            await UpdateCloudCommandAsync(jobReceivedDTO);
        }

        private void RegisterStartup(Solvelia.SSLVPN.Profiles.Profile profile)
        {
            // A null profile, or any Startup value other than Aktivated, falls to the else branch
            // and removes the startup registration.
            if (profile is not null && profile.Settings.Startup == SettingsType.Aktivated)
            {
                // The executable path is built under the Program Files folder reported for the
                // running process, inside the client's own subfolder.
                var applicationPath = Path.Combine(
                    GetFolderPath(SpecialFolder.ProgramFiles),
                    "Solvelia VPN Client",
                    "Solvelia VPN Client.exe");

                _serviceRegistryProvider.RegisterStartup(true, applicationPath);
            }
            else
            {
                _serviceRegistryProvider.RegisterStartup(false);
            }
        }

        public async Task Execute(NotifyDTO notifyDTO, JobReceivedDTO jobReceivedDTO)
        {
            // Data.ToString() gives the raw JSON, and a null string becomes empty. A null
            // deserialization result throws, so nothing below runs for an empty payload.
            var applyProfileReceiveDTO = JsonConvert.DeserializeObject<ApplyProfileReceivedDTO<RestrictionsDTO>>(jobReceivedDTO.Payload.Data.ToString() ?? string.Empty)
                ?? throw new InvalidOperationException("TIMEOUT");

            await _serviceLogger.LogInfo($"Applying profile id = {applyProfileReceiveDTO.Profile.Id}, name = {applyProfileReceiveDTO.Profile.Name}");

            var profile = ProfileMapper.Map(applyProfileReceiveDTO);
            // The profile is written before the settings. If SetSettings then fails, the written
            // profile stays, and the exception stops startup registration, pipe forwarding and the
            // reply.
            await _serviceRegistryProvider.WriteProfileAsync(profile.ToDTO());
            // UpdateSystemSettings receives the settings currently held by the service store and
            // returns the set that is written next.
            var systemSettings = profile.UpdateSystemSettings(_serviceStore.SystemSettings);
            if (!_serviceRegistryProvider.SetSettings(systemSettings.ToDTO(), null))
            {
                throw new InvalidOperationException("Failed set advanced settings.");
            }

            RegisterStartup(profile);

            // These fields are assigned only after the registry writes succeed, so an earlier
            // failure leaves the previous job's values in place.
            _jobReceivedDTO = jobReceivedDTO;
            _notifyDTO = notifyDTO;

            // With no connected client nothing goes over the pipe, yet the reply below is still a
            // success.
            if (_serviceStore.ClientIsConnected)
            {
                await _asyncPipeHandler.SendPipeCommandAsync(CommandTypes.CMD_APPLY_PROFILE, PayloadTypes.PROFILE, profile);
            }

            await SendSuccessResponseAsync(jobReceivedDTO, notifyDTO);
        }
    }
}
