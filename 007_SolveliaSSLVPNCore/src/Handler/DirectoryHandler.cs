/*
 * Creates a per-user "Solvelia VPN Client" folder under local application data when Initialize is
 * called. The resolved path is kept in a static field, so every instance shares it. Any failure is
 * logged and swallowed, so Initialize does not throw.
 */
using Microsoft.Extensions.Logging;

namespace Solvelia.SSLVPN.Core.Handler;

internal class DirectoryHandler : IDirectoryHandler
{
    #region Declaration

    private static string _localAppDataPath = string.Empty;
    private readonly ILogger _logger;

    #endregion Declaration

    #region Constructor

    public DirectoryHandler(ILoggerFactory logger)
    {
        _logger = logger.CreateLogger<DirectoryHandler>();
    }

    private static void CreateDirectory()
    {
        // The Exists check skips creation when the folder is already present.
        if (!Directory.Exists(_localAppDataPath))
        {
            Directory.CreateDirectory(_localAppDataPath);
        }
    }

    #endregion Constructor

    #region Methods

    private void CheckLocalAppData()
    {
        try
        {
            _localAppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                             "Solvelia VPN Client");

            CreateDirectory();
        }
        catch (Exception exception)
        {
            // Only the exception message is logged; the stack trace is dropped.
            _logger.LogError("Exception occured during checking local app data, exception: '{ex}'",
                             exception.Message);
        }
    }

    public void Initialize()
    {
        CheckLocalAppData();
    }

    #endregion Methods
}
