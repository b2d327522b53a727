/*
 * Allows one running instance by creating a global mutex named by a fixed GUID through
 * MutexHelper. If creation fails and the force flag is not set, it shows a message, releases the
 * handle and shuts the app down with AlreadyRunning. Dispose is also called by ShutdownHandler
 * during a normal shutdown.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Helper;
using Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Handler;

[SupportedOSPlatform("windows")]
public static class SingleInstanceHandler
{
    private static string _guid = "4f7d75a9-2680-4755-bddd-1630e7e27a52";
    private static IntPtr _mutexHandle = IntPtr.Zero;

    private static bool ConfirmLaunchPermission()
    {
        return MutexHelper.CreateGlobalMutexWithFullAccess(_guid, out _mutexHandle);
    }

    public static Task HandleSingleInstance()
    {
        if (!ConfirmLaunchPermission())
        {
            // The force flag lets a second instance keep running without the mutex.
            if (ArgumentHandler.EnrollmenForce)
            {
                return Task.CompletedTask;
            }

            // If the message box throws, the catch requests an AlredyRunningException shutdown,
            // and the finally block then still releases the handle and requests AlreadyRunning.
            try
            {
                MessageBox.Show("An Instance of 'Solvelia VPN Enrollment Bridge' is already running.");
            }
            catch
            {
                Application.Current.Dispatcher.Invoke(() => { Application.Current.Shutdown((int)ShutdownCode.AlredyRunningException); });
            }
            finally
            {
                Dispose();
                Application.Current.Dispatcher.Invoke(() => { Application.Current.Shutdown((int)ShutdownCode.AlreadyRunning); });
            }
        }

        return Task.CompletedTask;
    }

    public static void Dispose()
    {
        try
        {
            MutexHelper.ReleaseAndCloseMutex(_mutexHandle);
        }
        catch
        {
            // The handle is reset only when the release throws; after a successful release it
            // keeps its old value.
            _mutexHandle = IntPtr.Zero;
        }
    }
}
