namespace Solvelia.SSLVPN.Enumerations;

//[MAINTENANCE]
//Adding/removing anything must be reflected in the localization files.
//For gendering info: "message" object has a key called "gender" used for gender info.
public enum ErrorCode
{
    /// <summary>
    /// Members have no explicit values, so each code is its position in this list; inserting or
    /// removing a member shifts every later number and anything stored or sent as a number will
    /// point to a different message.
    /// </summary>
    SUCCESS,
    INTERNAL_ERROR,                     //[C#] Catches exceptions and log file writing errors when the settings are to be solved by using "Log level"
    /// <summary>
    /// A new code belongs in the group it fits, but its place still renumbers everything after it,
    /// so the localization files must be updated in the same change.
    /// </summary>
    CONNECTION_OBJECT_IS_EMPTY,         //[C#][Migration]
    //AppSettings implementations
    APPSETTINGS_READING,                //[C#][Read from AppSettings.json] Exception reading from the AppSettings.json file
    APPSETTINGS_WRITING,                //[C#][Write to AppSettings.json] Exception writing to AppSettings.json file
    APPSETTINGS_NULL,                   //[C#][Read from AppSettings.json] AppSettings object returned from AppSettings.json file is Null
    CONNHANDLER_SYSCONN_TIMEOUT,        //[C#][Sending config down the pipe]
    CONNHANDLER_DESERALIZATION,         //[C#][Received input from CLI]
    CONNHANDLER_MODIFY_ADDED,
    CONNHANDLER_MODIFY_REMOVED,
    CONNHANDLER_MODIFY_UPDATED,
    CONNHANDLER_DELETE,
    CONNHANDLER_MULTI_DELETE,
    CONNHANDLER_LIMIT_REACHED,          //[C#][Import config limit reached]
    CONNHANDLER_ALREADY_DISCONNECTED,   //[C#][DISCONNECT request while connection is already disconnected]
    CONNHANDLER_IMPORT_PATHNAME,
    CONNHANDLER_IMPORT_NOSUCHFILE,
    CONNHANDLER_IMPORT_ALREADY_TAKEN,
    /// <summary>
    /// Kept in place although no longer used, because removing it would renumber every later code.
    /// </summary>
    CONNHANDLER_IMPORT_WINDOWSCON,      //deprecated
    CONNHANDLER_IMPORT_OVPN,
    CONNHANDLER_IMPORT_SUCCESS,
    CONNHANDLER_IMPORT_MISSING_OR_FORMAT,
    CONNHANDLER_IMPORT_COULD_NOT_CREATE,
    CONNHANDLER_EXPORT,                 //[C#][Export] User is running the app as a non-admin and some files are not accessible. The files may or may not be imported, but there will be three separate classes of this
    CONNHANDLER_EXPORT_SUCCESS,         //[C#][Export] Success
    CONNECTION_EDIT_SUCCESS,
    //Log Handler
    LOG_EXPORT_FAILED,                  //[C#][Export] Unknown reason for exception for the export operation
    /// <summary>
    /// Kept so the codes after it keep their numbers.
    /// </summary>
    LOG_EXPORT_FAILED_NODATA,           //deprecated
    LOG_EXPORT_FAILED_NOPATH,           //deprecated
    LOG_EXPORT_ALREADY_EXPORTING,       //[C#][LOG_EXPORT_THREAD] if another log export is still being performed by the log export thread
    LOG_COPY_SUCCESS,                   //[C#][Copy log file content to clipboard]
    //App instancing.
    SINGLEINSTANCE_ERROR_LOG,           //[C#][Exception thrown by App is not instanced twice]
    SINGLEINSTANCE_ERROR_BOX,           //[C#][Message Box must contain this]
    //Pipe strems
    PIPE_RECONNECT_LIMIT_REACHED,       //[C#][Ran out of reconnect limit] Pop up message in the Client and the CTRL+C functionality in the CLI
    PIPE_TIMEOUT,                       //[C#][Timed out]
    PIPE_AUTH,                          //[C#][Auth failed]
    PIPE_NOT_RESPONDING,                //[C#][INFORMATION THREAD + TrackProcess] when the target process had stopped working and this process is to close
    PIPE_NOT_RESPONDING_NO_CLOSE,       //[C#][INFORMATION THREAD] when the target process had stopped working but this process is not to close
    PIPE_RECONNECTED,                   //[C#][INFORMATION THREAD] when the connection is restored
    PIPE_SEND_FAILED,                   //[C#][SendToPipe when no one to talk to on the pipe, they needed to be here long ago and now SendToPipe needs to let this class know that with an-every-other-exception]
    //Connection Page Dialogs
    DIALOG_CONNECTION_FAILURE,
    DIALOG_CONNECTION_AUTH_FAILURE,
    DIALOG_CONNECTION_AUTH_FAILURE_MESSAGE,
    DIALOG_CLOSING_IN,
    /// <summary>
    /// Kept in the list for the same reason, which holds the numbering of the codes below.
    /// </summary>
    DIALOG_MULTICON_FAILURE,            //[C#][Development] This is never implemented
    DIALOG_MULTICON_ADVISE,             //[WPF][Shows the user that multicon is currently turned off]
    //Main App Settings Page
    DIALOG_MANUAL_UPDATE,               //[C#][On manual script downloading]
    DIALOG_AUTO_UPDATE,                 //[C#][On automatic script downloading]
    DIALOG_UPDATE_AVALIABLE,            //[WPF][When an update is discovered either automatically or after the user has manually checked for an update]
    DIALOG_RECENT_UPDATE,               //[WPF][A class of automatic upgrading like DIALOG_UPDATE_AVALIABLE]
    //connection name change
    DIALOG_RENAME_ERROR_ASCII,          //[WPF][Renaming was attempted with characters not in ASCII encoding or [] ? ~ _ ! @ # $ ( ) 1 2 3 4 5 6 7 8 9 0
    DIALOG_RENAME_ERROR_WINDOWS_CONVENTION, //[WPF][not an ASCII character device]
    DIALOG_RENAME_ERROR_ALREADY_EXISTING, //[WPF][A connection with the same new name already exists ]
    DIALOG_RENAME_ERROR_NULL,
    //Cloud
    ENROLLEMNT_TOKEN_EMPTY,             //[C#][Enrollment was attempted with an empty enrollment token]
    ENROLLMENT_FAILED,                  //[C#][Failure to enroll] Network problems, USP is unavailable or wrong token
    ENROLLMENT_SUCCESS,                 //[C#][Success]
    //Guided Configuration Dialog Box
    GUIDED_INVALID_AIP_ENTRY,
    GUIDED_INVALID_CONNECTION_NULL,
    GUIDED_INVALID_SSL_VPN_CONFIG_NULL,
    GUIDED_INVALID_CA_NULL,
    GUIDED_INVALID_PRIVATE_KEY_NULL,
    GUIDED_INVALID_PUBLIC_KEY_NULL,
    GUIDED_INVALID_ASCII,
    GUIDED_INVALID_NAMING_CONVERTION,
    GUIDED_INVALID_REMOTE_HOST_NAME,
    GUIDED_INVALID_REMOTE_PORT,
    GUIDED_INVALID_REMOTE_HOST_ALREADY_EXISTS,
    GUIDED_INVALID_CA,
    GUIDED_INVALID_PUBLIC_KEY,
    GUIDED_INVALID_PRIVATE_KEY,
    GUIDED_INVALID_MTU_VALUE,
    GUIDED_INVALID_VERBOSITY_VALUE,
    GUIDED_INVALID_PING_VALUE,
    GUIDED_INVALID_PING_RESTART_VALUE,
    GUIDED_INVALID_CONNECT_RETRY_VALUE,
    GUIDED_NULL_WG_CONFIGURATION,
    GUIDED_CONNECTION_ADDED,            //[WPF][Setting up a guided connection was a success]//[VISUAL]
    GUIDED_TLS_NOSUCHFILE,
    GUIDED_INVALID_DNS_ENTRY,
    GUIDED_WARNING_DNS_ENTRY,
    GUIDED_INVALID_SETTINGS,
    CONNECTION_DATA_DONT_EXISTS,
    CONNECTION_DEVICE_DONT_EXISTS,
    CONNECTION_DOMAINNAME_DONT_EXISTS,
    CONNECTION_REQUIRES_CREDENTIALS,
    CONNECTION_HAS_ACTIVE_STATUS,
    CONNECTION_ASC_HANDSHAKE_FAILURE,
    /// <summary>
    /// Group of codes for dialogs and messages raised while a connection is in use; placing a new
    /// one here renumbers the rest of the list.
    /// </summary>
    BLOCK_SHUTDOWN,             //[WPF][The tray icon context menu must be restricted from allowing the application to be exited while a connection is active]
    SETTING_CLOUD_CONTROLLED,   //[WPF][Clsot Connectios on startup must be disabled when cloud is active]
    //Message box for the search bar
    SEARCHBAR_DEFAULT_TEXT, //[WPF][Search Bar functionality doesnt work with empty connections]
    SEARCHBAR_NO_RESULTS, //[WPF][The intersection of Search Bar Terms with the Display Filter results in no connections to display]
    //Systemy
    CUMSTOM_TRAY_ICON_NO_CREDENTIALS, //[WPF][Shows a custom message, if the connection has no saved credentials]
    CUMSTOM_TRAY_ICON_NO_CONNECTION, //[WPF][Shows a custom message, if there are no saved connections]
    CONNECT_ON_START_UP_ACTIVATED, //[WPF][Shows a custom message, if connect on start up is activated]
    //Connection management dialog messages
    PIN_NOT_EAQUAL, //[WPF][Shows a custom message, if pin does not maches with repeated pin]
    PIN_INVALID_LENGTH, //[WPF][Shows a custom message, if pin length is invalid]
    PIN_NOT_FOUND, //[WPF][Shows a custom message, if pin does not maches with the saved pin]
    PIN_UNSAFE_INPUT, //[WPF][Shows a custom message, if the pin is an unsafe input]
    PASSWORDS_NOT_EQUAL, //[WPF][Shows a custom message, if a password change was entered inaccurately]
    PASSWORD_INVALID, //[WPF][Shows a custom message, if the password does not match the saved passord of that connection id]
    //Connection registries provider
    RESET_LOGIN_DATA, //[WPF][Shows that the user has resetet his data]
    //Login manager registries provider
    SETTING_ENCRYPTED, //[C#][Shows wether the settings has been encrypted using the client side settings pin]
    //main page view model
    STARTED_ADMIN_USER_NOT_ADMIN, //[WPF][Shows that the settings has been encrypted by an admin user]
    //general settings page
    OPTION_AUP_SUCCESS,
    /// <summary>
    /// Codes added at the end change no existing number, so appending is the least disruptive place
    /// for new entries.
    /// </summary>
    MULTI_IMPORT_SUCCESS, //[C#][Shows that the multi import function was executed successfully]
    MULTI_IMPORT_ERROR, //[C#][Shows that the multi import function has occurred an error while execute]
    MIGRATION_CONNECTIONS_COULD_NOT_IMPORT, //[C#][Shows that a connection of AppData (old client) could not be imported to the new client]
    MIGRATION_SUCCESS, //[C#][Shows that a migration for a connection is done]
    ENABLE_PORTABLE_FNC, //[WPF][Shows that the option is not available in the portable edition]
}
