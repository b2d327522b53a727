using System.Runtime.Versioning;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Structs.Enums;

/// <summary>
/// The numeric values are shared with the service through the JSON reply, so existing numbers must
/// not be changed or reordered.
/// </summary>
[SupportedOSPlatform("windows")]
public enum ErrorCodeEnum
{
    /// <summary>
    /// The only error code a reply may carry to count as enrollment success.
    /// </summary>
    SUCCESS = 0,                                            // Operation was successful
    IGNORE = 1,                                             // use only internaly, will be ignored

    /* Exceptions */
    EXCEPTION_GENERIC = 2,                                  // Normal exceptions like timeout or NotFound
    EXCEPTION_ONLY = 3,                                          // Critical exception like UnauthorizedAcces, IO/File exceptions

    /* Application Service */
    APPSETTINGS_READING = 4,                                // Error while reading out from appsettings
    APPSETTINGS_WRITING = 5,                                // Error while writing to appsettings
    APPSETTINGS_NULL = 6,                                   // Error while reading, Jsonobject was null


    /* Connection Handler */
    CONNHANDLER_SYSCONN_TIMEOUT = 7,                      // Getting all System-Connections timedout or failed
    CONNHANDLER_DESERALIZATION = 8,                     // Deserialization error

    CONNHANDLER_MODIFY_ADDED = 9,
    CONNHANDLER_MODIFY_REMOVED = 10,
    CONNHANDLER_MODIFY_UPDATED = 11,

    CONNHANDLER_DELETE = 12,                            // No match was found during deletion

    CONNHANDLER_LIMIT_REACHED = 13,                                     // Limit reached
    CONNHANDLER_ALREADY_DISCONNECTED = 14,              // Connection was already disconnected

    CONNHANDLER_IMPORT_PATHNAME = 15,                   // Something went wrong with the Pathname
    CONNHANDLER_IMPORT_NOSUCHFILE = 16,                 // There is no file with that name
    CONNHANDLER_IMPORT_ALREADY_TAKEN = 17,              // Ficle already exists
    CONNHANDLER_IMPORT_WINDOWSCON = 18,                 // No need for Windows connection
    CONNHANDLER_IMPORT_OVPN = 19,                       // No need for OpenVPN connection
    CONNHANDLER_IMPORT_SUCCESS = 20,                    // importfile was successfully imported
    CONNHANDLER_IMPORT_MISSING_OR_FORMAT = 21,          // Missing a field or value has wrong format
    CONNHANDLER_IMPORT_COULD_NOT_CREATE = 22,           // Import was not possible, error occured

    CONNHANDLER_EXPORT = 23,
    CONNHANDLER_EXPORT_SUCCESS = 24,

    /* PipeClient */
    PIPE_RECONNECT_LIMIT_REACHED = 25,
    PIPE_TIMEOUT = 26,
    PIPE_AUTH = 27,                                 // Not Authorized to send Commands
    PIPE_NOT_RESPONDING = 28,
    PIPE_SEND_FAILED = 29,

    /* Dialogs */
    DIALOG_CONNECTION_FAILURE = 30,
    DIALOG_CONNECTION_AUTH_FAILURE = 31,
    DIALOG_CONNECTION_AUTH_FAILURE_MESSAGE = 32,
    DIALOG_CLOSING_IN = 33,

    DIALOG_MULTICON_FAILURE = 34,
    DIALOG_MULTICON_ADVISE = 35,

    DIALOG_MANUAL_UPDATE = 36,
    DIALOG_AUTO_UPDATE = 37,
    DIALOG_UPDATE_AVALIABLE = 38,

    // Enrollment
    ENROLLEMNT_TOKEN_EMPTY = 39,
    ENROLLMENT_FAILED = 40,
    /// <summary>
    /// ENROLLMENT_SUCCESS differs from SUCCESS; a reply that carries it is treated as failure.
    /// </summary>
    ENROLLMENT_SUCCESS = 41,
}
