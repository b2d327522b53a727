/*
 * Holds the import page's choices. Dispose releases nothing: it resets every property plus the
 * error message and error type, with the import type going back to Ovpn, so the state can serve
 * the next import.
 */
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Gui.States;
internal class ImportPageState : StateBase
{
    public string ConfigurationImportPath { get; set; } = string.Empty;
    public ImportTypeEnum ConfigurationImportType { get; set; }
    public string ConfigurationName { get; set; } = string.Empty;
    public bool ConfigurationIsSystem { get; set; }
    public bool IsDirectoryImport { get; set; }

    public void Dispose()
    {
        ConfigurationImportType = ImportTypeEnum.Ovpn;
        ConfigurationImportPath = string.Empty;
        ConfigurationName = string.Empty;
        ConfigurationIsSystem = false;

        ErrorMessage = string.Empty;
        ErrorType = Enumerations.ErrorTypes.ERROR_UNKNOWN;

        IsDirectoryImport = false;
    }
}
