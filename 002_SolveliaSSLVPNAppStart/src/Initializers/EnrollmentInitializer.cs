/*
 * Runs a headless enrollment: it applies an enrollment token taken from the command-line options
 * and then ends the application. InitializeAsync starts the instance listener without callbacks,
 * subscribes to the three enrollment events, starts the async pipe and passes the UTF-8-decoded
 * token to the functions handler. Every event handler closes the application, with exit code 1 on
 * failure and 0 on success or when the enrollment process exits. Dispose removes the event
 * subscriptions.
 */
namespace Solvelia.SSLVPN.AppStart.Initializers
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;
    using Solvelia.SSLVPN.Core;
    using Solvelia.SSLVPN.Core.ComandLine;
    using Solvelia.SSLVPN.Core.ComandLine.Commands;
    using Solvelia.SSLVPN.Core.Utilities;
    using Solvelia.SSLVPN.Enumerations.Cloud;
    using Solvelia.SSLVPN.EventArguments;
    using System;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;

    internal class EnrollmentInitializer : CliCommandBase, IInitializer
    {
        /// <summary>
        /// This logs through the host's ILoggerFactory, not through the client logger the default
        /// initializer uses.
        /// </summary>
        private readonly ILogger _logger;
        private readonly IAsyncPipeHandler _asyncPipeClient;
        private readonly IAppFunctionsHandler _functionsHandler;
        private readonly CliOptions _cliOptions;

        public EnrollmentInitializer(IHost host, CliOptions cliOptions)
        {
            _logger = host.Services.GetRequiredService<ILoggerFactory>().CreateLogger<EnrollmentInitializer>();
            _asyncPipeClient = host.Services.GetRequiredService<IAsyncPipeHandler>();
            _functionsHandler = host.Services.GetRequiredService<IAppFunctionsHandler>();
            _cliOptions = cliOptions;
        }

        private void RegisterEvents()
        {
            _functionsHandler.EnrollmentSucceed += OnEnrollmentSucceed;
            _functionsHandler.EnrollmentFailed += OnEnrollmentFailed;
            _functionsHandler.EnrollmentProcessExited += OnEnrollmentProcessExited;
        }

        private void UnregisterEvents()
        {
            _functionsHandler.EnrollmentSucceed -= OnEnrollmentSucceed;
            _functionsHandler.EnrollmentFailed -= OnEnrollmentFailed;
            _functionsHandler.EnrollmentProcessExited -= OnEnrollmentProcessExited;
        }

        private void OnEnrollmentFailed(EnrollmentArgs args)
        {
            // UNENROLLED and any other status only get different log messages. Both cases exit
            // with code 1.
            if (args.Status == EnrollmentStatus.UNENROLLED)
            {
                _logger.LogError("Failed enrolling client, enrollment-status: '{args}'", args.Status);
            }
            else
            {
                _logger.LogError("Enrollment token was applied but status does not indicates success, enrollment-status: '{args}'", args.Status);
            }

            CloseApplication(1);
        }

        private void OnEnrollmentSucceed(EnrollmentArgs args)
        {
            // A success event whose status is not ENROLLED is only logged as a warning and still
            // exits with code 0.
            if (args.Status == EnrollmentStatus.ENROLLED)
            {
                _logger.LogInformation("Successfully enrolled client, enrollment-status: '{args}'", args.Status);
            }
            else
            {
                _logger.LogWarning("Enrollment token was applied but status does not indicates success, enrollment-status: '{args}'", args.Status);
            }

            CloseApplication(0);
        }

        private void OnEnrollmentProcessExited()
        {
            CloseApplication(0);
        }

        private void StartAsyncPipe()
        {
            _asyncPipeClient.Start(true);
        }

        private static void RunInstanceLinstener()
        {
            _ = Task.Run(() =>
            {
                // The listener runs with null for both callbacks.
                SingleInstance.Listen(Application.Current.Dispatcher, null, null);
            });
        }


        /// <inheritdoc />
        public async Task InitializeAsync()
        {
            // START PIPE INSTANCE LISTENER
            RunInstanceLinstener();

            // ATTACH EVENTS TO FUNCTIONHANDLER
            RegisterEvents();

            // The pipe is started before the token is applied.
            StartAsyncPipe();

            // PARSE ENROLLMENT CODE
            string enrollmentToken = Encoding.UTF8.GetString(_cliOptions.Value0);
            await _functionsHandler.ApplyEnrollmentTokenAsync(enrollmentToken, true);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Removes the same three handlers RegisterEvents added, so calling Dispose more than
            // once does no harm.
            UnregisterEvents();
        }
    }
}
