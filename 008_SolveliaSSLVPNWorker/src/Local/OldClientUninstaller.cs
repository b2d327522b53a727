/*
 * Finds the installed program whose uninstall entry has the display name "Solvelia SSL VPN", takes
 * an identifier from its UninstallString and, if that identifier parses as a GUID, runs msiexec
 * silently to remove it. UninstallOldClient is the entry point: it awaits GetUninstallGuid, starts
 * the process and reports each step through OnProgress, which raises UninstallProgressEvent and
 * also writes to the service logger. Because UninstallOldClient is async void, the outcome reaches
 * callers only through the events, so handlers must be attached before the call.
 */
using Microsoft.Win32;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Logging.Enumerations;
using Solvelia.SSLVPN.Logging.Loggers;
using System.Diagnostics;

namespace Solvelia.SSLVPN.Worker.Local;

[System.Runtime.Versioning.SupportedOSPlatform("Windows")]
internal class OldClientUninstaller
{
    /// <summary>
    /// Raised when no valid identifier is found or when msiexec exits with a nonzero code. It is
    /// not raised when an exception reaches the catch in UninstallOldClient.
    /// </summary>
    public event Action? UninstallFailedEvent;
    public event Action? UninstallCompletedEvent;
    public event Action<OldClientUninstallMessageType, string>? UninstallProgressEvent;

    private readonly IServiceLogger _serviceLogger;

    public OldClientUninstaller(IServiceLogger serviceLogger)
    {
        _serviceLogger = serviceLogger;
    }

    private void OnProcessError()
    {
        UninstallFailedEvent?.Invoke();
    }

    private void OnProcessSuccess()
    {
        UninstallCompletedEvent?.Invoke();
    }

    /// <summary>
    /// The event is raised before logging, with the same type and info. The log line is the type
    /// name, a comma and the info, for example "OldClientUninstallSuccess, " when info is empty.
    /// Severities other than Info, Warning and Error raise the event but are not logged.
    /// </summary>
    private void OnProgress(LogSeverity logLevel, OldClientUninstallMessageType uninstallMessageType, string additionalInfo)
    {
        UninstallProgressEvent?.Invoke(uninstallMessageType, additionalInfo);

        string logMessage = uninstallMessageType.ToString() + ", " + additionalInfo;

        switch (logLevel)
        {
            default: break;
            case LogSeverity.Info: _serviceLogger?.LogInfo(logMessage); break;
            case LogSeverity.Warning: _serviceLogger?.LogWarning(logMessage); break;
            case LogSeverity.Error: _serviceLogger?.LogError(logMessage); break;
        }
    }

    /// <summary>
    /// Returns an already completed task, so all registry work runs synchronously on the caller's
    /// thread. The result is an empty string when no entry matches, when the entry has no
    /// UninstallString, or when any exception occurs.
    /// </summary>
    private Task<string> GetUninstallGuid()
    {
        try
        {
            string guid = string.Empty;

            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (RegistryKey? key = baseKey.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    string[]? subkeyNames = key?.GetSubKeyNames();

                    if (subkeyNames != null)
                    {
                        foreach (string subkeyName in subkeyNames)
                        {
                            using (RegistryKey? subkey = key?.OpenSubKey(subkeyName))
                            {
                                if (subkey != null)
                                {
                                    string? displayName = subkey.GetValue("DisplayName") as string;

                                    // The first subkey with an exact, case-sensitive display name
                                    // match and a non-null UninstallString wins, and the break
                                    // stops the scan.
                                    if (displayName != null && displayName.Equals("Solvelia SSL VPN"))
                                    {
                                        object? value = subkey.GetValue("UninstallString");

                                        if (value != null)
                                        {
                                            guid = value.ToString() ?? string.Empty;
                                            string guidstring = guid;

                                            // Drops the first 14 characters and keeps the rest,
                                            // which UninstallOldClient must then parse as a GUID.
                                            // A value shorter than 14 characters makes Substring
                                            // throw; the exception lands in the catch and is
                                            // reported as OldClientGuidNotFound.
                                            guid = guidstring.Substring(14, guidstring.Length - 14);
                                            OnProgress(LogSeverity.Info, OldClientUninstallMessageType.OldClientGuidFound, string.Empty);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    return Task.FromResult(guid);
                }
            }
        }
        catch (Exception ex)
        {
            OnProgress(LogSeverity.Error, OldClientUninstallMessageType.OldClientGuidNotFound, ex.Message);
            return Task.FromResult(string.Empty);
        }
    }

    public async void UninstallOldClient()
    {
        try
        {
            string guid = await GetUninstallGuid();

            // An empty result and a result that is not a GUID both end in
            // OldClientUninstallIdNotFound plus UninstallFailedEvent, and msiexec is never
            // started.
            if (!string.IsNullOrEmpty(guid) && Guid.TryParse(guid, out _))
            {
                // /qn runs msiexec with no UI and /x removes the product identified by the GUID.
                // No window is created.
                Process process = new()
                {
                    StartInfo = new()
                    {
                        FileName = "msiexec",
                        Arguments = "/qn /x " + guid,
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                    }
                };

                OnProgress(LogSeverity.Info, OldClientUninstallMessageType.OldClientUninstallStarted, string.Empty);

                process.Start();

                // The continuation runs after the process exits. Exit code 0 counts as success;
                // any other code is passed as the progress info.
                await process.WaitForExitAsync().ContinueWith(result =>
                {
                    if (!result.IsFaulted && process.ExitCode == 0)
                    {
                        OnProgress(LogSeverity.Info, OldClientUninstallMessageType.OldClientUninstallSuccess, string.Empty);
                        OnProcessSuccess();
                    }
                    else
                    {
                        OnProgress(LogSeverity.Warning, OldClientUninstallMessageType.OldClientUninstallFailedExitCode, process.ExitCode.ToString());
                        OnProcessError();
                    }
                });
            }

            else
            {
                OnProgress(LogSeverity.Warning, OldClientUninstallMessageType.OldClientUninstallIdNotFound, string.Empty);
                OnProcessError();
            }
        }
        catch (Exception ex)
        {
            OnProgress(LogSeverity.Error, OldClientUninstallMessageType.OldClientUninstallExcpetion, ex.Message);
        }
    }
}
