using System;
using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;

/// <summary>
/// Values are implicit from 0 in declaration order and become process exit codes, so inserting or
/// reordering members changes the codes callers see.
/// </summary>
public enum ShutdownCode
{
    // Successful shutdown, no error occured
    NoAdmin,                    // Started wihtout administrative privileges
    /// <summary>
    /// Exit code 1, the same code SendEnrollCommand passes to LogErrorAndCloseApplication for a
    /// repeated send.
    /// </summary>
    EnrollCommandSuccess,       // The application has successfully executed the enrollment command and the device has been successfully enrolled.
    EnrollCommandFail,          // The application has executed the enrollment command, but the device could not be enrolled.
    DisconnectAfterSend,        // The application disconnects from the pipe after sending the enrollment command. This origin because of a manual disconnect or the 'Solvelia SSLVPN Client'-Service crashed 

    // Shutdown with an error 
    // -- Errors regarding the singel instance handler
    AlreadyRunning,             // A second instance of the application is already running, gets closed
    AlredyRunningException,     // Sometihng went wrong while checking if an Instance of the application is already running

    // -- Errors during logging process (logging something in Console-Colors - whether wpf, console or auto)
    LogErrorWpf,                // Error ocurred while logging an error with Console-Colors on WPF-View
    LogErrorConsole,            // Error ocurred while logging an error with Console-Colors on Console
    LogErrorException,          // Error ocurred while logging an error with Console-Colors on Auto

    LogSuccessWpf,              // Error ocurred while logging a success message with Console-Colors on WPF-View
    LogSuccessConsole,          // Error ocurred while logging a success message with Console-Colors on Console
    LogSuccessException,        // Error ocurred while logging a success message with Console-Colors on Auto


    // -- Errors during launch of the application
    InvalidArgs,                // Invalid arguments were sent on launch of the application      
}
