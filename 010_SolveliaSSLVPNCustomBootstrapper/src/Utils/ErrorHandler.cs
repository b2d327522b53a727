/*
 * Turns an error code, given as a hexadecimal string, into a localized message text. The
 * constructor builds a table once. For each ERROR_CODE value it lists, the table pairs the value's
 * hex form with a delegate that calls LanguageProvider.GetString, using the member's own name as
 * the resource key. GetErrorMessage looks up a code and runs the matching delegate only at that
 * point. It falls back to the ERROR_UNDEFINED resource for codes not in the table and for any
 * exception raised while looking up or fetching the text.
 */
using Solvelia.SSLVPN.CustomBootstrapper.Common;
using System;
using System.Collections.Generic;

namespace Solvelia.SSLVPN.CustomBootstrapper.Utils
{
    /// <summary>
    /// IDisposable is implemented only with an empty Dispose, so wrapping an instance in a using
    /// block releases nothing beyond what the garbage collector already handles.
    /// </summary>
    internal class ErrorHandler:IDisposable
    {
        /// <summary>
        /// Keys are the enum values rendered with the "x" format, not the member names, so a
        /// caller's code string must match that text exactly, including its digit count and letter
        /// case. The values are deferred lookups rather than ready strings.
        /// </summary>
        private readonly Dictionary<string, Func<string>> _erroMessages;

        public ErrorHandler()
        {            
            // The collection initializer calls Add for each entry, so if two listed ERROR_CODE
            // members share one numeric value, their keys collide and the constructor throws
            // ArgumentException. The "x" enum format pads with leading zeros to two digits per
            // byte of the underlying type. For an int-based enum, a value of 16 becomes
            // "00000010", and a caller passing "10" would miss the entry.
            _erroMessages = new Dictionary<string, Func<string>>
            {
                { ERROR_CODE .ERROR_SUCCESS.ToString("x"), () => {return LanguageProvider.GetString("ERROR_SUCCESS");} },
                { ERROR_CODE .ERROR_INVALID_DATA.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INVALID_DATA");} },
                { ERROR_CODE .ERROR_INVALID_PARAMETER.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INVALID_PARAMETER");} },
                { ERROR_CODE .ERROR_CALL_NOT_IMPLEMENTED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_CALL_NOT_IMPLEMENTED");} },
                { ERROR_CODE .ERROR_APPHELP_BLOCK.ToString("x"), () => {return LanguageProvider.GetString("ERROR_APPHELP_BLOCK");} },
                { ERROR_CODE .ERROR_INSTALL_SERVICE_FAILURE.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_SERVICE_FAILURE");} },
                { ERROR_CODE .ERROR_INSTALL_USEREXIT.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_USEREXIT");} },
                { ERROR_CODE .ERROR_INSTALL_FAILURE.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_FAILURE");} },
                { ERROR_CODE .ERROR_INSTALL_SUSPEND.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_SUSPEND");} },
                { ERROR_CODE .ERROR_UNKNOWN_PRODUCT.ToString("x"), () => {return LanguageProvider.GetString("ERROR_UNKNOWN_PRODUCT");} },
                { ERROR_CODE .ERROR_UNKNOWN_FEATURE.ToString("x"), () => {return LanguageProvider.GetString("ERROR_UNKNOWN_FEATURE");} },
                { ERROR_CODE .ERROR_UNKNOWN_COMPONENT.ToString("x"), () => {return LanguageProvider.GetString("ERROR_UNKNOWN_COMPONENT");} },
                { ERROR_CODE .ERROR_UNKNOWN_PROPERTY.ToString("x"), () => {return LanguageProvider.GetString("ERROR_UNKNOWN_PROPERTY");} },
                { ERROR_CODE .ERROR_INVALID_HANDLE_STATE.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INVALID_HANDLE_STATE");} },
                { ERROR_CODE .ERROR_BAD_CONFIGURATION.ToString("x"), () => {return LanguageProvider.GetString("ERROR_BAD_CONFIGURATION");} },
                { ERROR_CODE .ERROR_INDEX_ABSENT.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INDEX_ABSENT");} },
                { ERROR_CODE .ERROR_INSTALL_SOURCE_ABSENT.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_SOURCE_ABSENT");} },
                { ERROR_CODE .ERROR_INSTALL_PACKAGE_VERSION.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_PACKAGE_VERSION");} },
                { ERROR_CODE .ERROR_PRODUCT_UNINSTALLED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_PRODUCT_UNINSTALLED");} },
                { ERROR_CODE .ERROR_BAD_QUERY_SYNTAX.ToString("x"), () => {return LanguageProvider.GetString("ERROR_BAD_QUERY_SYNTAX");} },
                { ERROR_CODE .ERROR_INVALID_FIELD.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INVALID_FIELD");} },
                { ERROR_CODE .ERROR_INSTALL_ALREADY_RUNNING.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_ALREADY_RUNNING");} },
                { ERROR_CODE .ERROR_INSTALL_PACKAGE_OPEN_FAILED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_PACKAGE_OPEN_FAILED");} },
                { ERROR_CODE .ERROR_INSTALL_PACKAGE_INVALID.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_PACKAGE_INVALID");} },
                { ERROR_CODE .ERROR_INSTALL_UI_FAILURE.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_UI_FAILURE");} },
                { ERROR_CODE .ERROR_INSTALL_LOG_FAILURE.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_LOG_FAILURE");} },
                { ERROR_CODE .ERROR_INSTALL_LANGUAGE_UNSUPPORTED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_LANGUAGE_UNSUPPORTED");} },
                { ERROR_CODE .ERROR_INSTALL_TRANSFORM_FAILURE.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_TRANSFORM_FAILURE");} },
                { ERROR_CODE .ERROR_INSTALL_PACKAGE_REJECTED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_PACKAGE_REJECTED");} },
                { ERROR_CODE .ERROR_FUNCTION_NOT_CALLED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_FUNCTION_NOT_CALLED");} },
                { ERROR_CODE .ERROR_FUNCTION_FAILED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_FUNCTION_FAILED");} },
                { ERROR_CODE .ERROR_INVALID_TABLE.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INVALID_TABLE");} },
                { ERROR_CODE .ERROR_DATATYPE_MISMATCH.ToString("x"), () => {return LanguageProvider.GetString("ERROR_DATATYPE_MISMATCH");} },
                { ERROR_CODE .ERROR_UNSUPPORTED_TYPE.ToString("x"), () => {return LanguageProvider.GetString("ERROR_UNSUPPORTED_TYPE");} },
                { ERROR_CODE .ERROR_CREATE_FAILED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_CREATE_FAILED");} },
                { ERROR_CODE .ERROR_INSTALL_TEMP_UNWRITABLE.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_TEMP_UNWRITABLE");} },
                { ERROR_CODE .ERROR_INSTALL_PLATFORM_UNSUPPORTED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_PLATFORM_UNSUPPORTED");} },
                { ERROR_CODE .ERROR_PATCH_PACKAGE_OPEN_FAILED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_PATCH_PACKAGE_OPEN_FAILED");} },
                { ERROR_CODE .ERROR_PATCH_PACKAGE_INVALID.ToString("x"), () => {return LanguageProvider.GetString("ERROR_PATCH_PACKAGE_INVALID");} },
                { ERROR_CODE .ERROR_PATCH_PACKAGE_UNSUPPORTED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_PATCH_PACKAGE_UNSUPPORTED");} },
                { ERROR_CODE .ERROR_PRODUCT_VERSION.ToString("x"), () => {return LanguageProvider.GetString("ERROR_PRODUCT_VERSION");} },
                { ERROR_CODE .ERROR_INVALID_COMMAND_LINE.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INVALID_COMMAND_LINE");} },
                { ERROR_CODE .ERROR_INSTALL_REMOTE_DISALLOWED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_REMOTE_DISALLOWED");} },
                { ERROR_CODE .ERROR_SUCCESS_REBOOT_INITIATED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_SUCCESS_REBOOT_INITIATED");} },
                { ERROR_CODE .ERROR_PATCH_TARGET_NOT_FOUND.ToString("x"), () => {return LanguageProvider.GetString("ERROR_PATCH_TARGET_NOT_FOUND");} },
                { ERROR_CODE .ERROR_PATCH_PACKAGE_REJECTED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_PATCH_PACKAGE_REJECTED");} },
                { ERROR_CODE .ERROR_INSTALL_TRANSFORM_REJECTED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_TRANSFORM_REJECTED");} },
                { ERROR_CODE .ERROR_INSTALL_REMOTE_PROHIBITED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_REMOTE_PROHIBITED");} },
                { ERROR_CODE .ERROR_PATCH_REMOVAL_UNSUPPORTED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_PATCH_REMOVAL_UNSUPPORTED");} },
                { ERROR_CODE .ERROR_UNKNOWN_PATCH.ToString("x"), () => {return LanguageProvider.GetString("ERROR_UNKNOWN_PATCH");} },
                { ERROR_CODE .ERROR_PATCH_NO_SEQUENCE.ToString("x"), () => {return LanguageProvider.GetString("ERROR_PATCH_NO_SEQUENCE");} },
                { ERROR_CODE .ERROR_PATCH_REMOVAL_DISALLOWED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_PATCH_REMOVAL_DISALLOWED");} },
                { ERROR_CODE .ERROR_INVALID_PATCH_XML.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INVALID_PATCH_XML");} },
                { ERROR_CODE .ERROR_PATCH_MANAGED_ADVERTISED_PRODUCT.ToString("x"), () => {return LanguageProvider.GetString("ERROR_PATCH_MANAGED_ADVERTISED_PRODUCT");} },
                { ERROR_CODE .ERROR_INSTALL_SERVICE_SAFEBOOT.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_SERVICE_SAFEBOOT");} },
                { ERROR_CODE .ERROR_ROLLBACK_DISABLED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_ROLLBACK_DISABLED");} },
                { ERROR_CODE .ERROR_INSTALL_REJECTED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_INSTALL_REJECTED");} },
                { ERROR_CODE .ERROR_SUCCESS_REBOOT_REQUIRED.ToString("x"), () => {return LanguageProvider.GetString("ERROR_SUCCESS_REBOOT_REQUIRED");} },
                { ERROR_CODE.ERROR_HASH_MISSMATCH.ToString("x"),() => {return LanguageProvider.GetString("ERROR_HASH_MISSMATCH"); } }
            };

        }

        /// <summary>
        /// Returns the text for erroCode, or the ERROR_UNDEFINED text when the code is unknown or
        /// resolving it fails. Message texts are fetched inside the delegates, so a resource
        /// problem for one code only shows up when that code is requested. The catch below then
        /// turns it into the generic text instead of failing construction.
        /// </summary>
        public string GetErrorMessage(string erroCode)
        {
            try
            {
                // A null erroCode makes TryGetValue throw ArgumentNullException, which lands in
                // the catch below and gives the same ERROR_UNDEFINED text as an unlisted code. An
                // empty string simply finds no entry.
                if (!_erroMessages.TryGetValue(erroCode, out Func<string> value))
                {                 
                      return LanguageProvider.GetString("ERROR_UNDEFINED");                  
                }
                else
                {
                    // Invoking the delegate is where LanguageProvider reads the resources, so its
                    // own de-DE fallback runs first and only an exception escaping that reaches
                    // the catch.
                    return value();
                }
            }
            catch (Exception )
            {
                // This call sits outside any try. If the ERROR_UNDEFINED resource can be read
                // neither for the installed culture nor for de-DE, the resulting exception
                // propagates to the caller of GetErrorMessage.
                return LanguageProvider.GetString("ERROR_UNDEFINED");
            }
        }

        /// <summary>
        /// There is nothing to release, because the only field is a managed dictionary of
        /// delegates.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
