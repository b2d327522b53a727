using System.Windows;
using System.Windows.Media;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Logging.Enumerations;

namespace Solvelia.SSLVPN.Gui.Extensions;

/// <summary>
/// Looks up strings, error texts, colours and geometries by key in the application's merged
/// resources, so the texts follow the language dictionary currently merged.
/// </summary>
public static class ApplicationResourceExtension
{
    /// <summary>
    /// The string resource of the key, or an empty string when there is none.
    /// </summary>
    public static string GetString(string key)
    {
        return Application.Current?.TryFindResource(key) as string ?? string.Empty;
    }

    /// <summary>
    /// The string resource without its leading white space, for texts indented in the resource
    /// file.
    /// </summary>
    public static string GetStringTrimmedStart(string key)
    {
        return GetString(key).TrimStart();
    }

    /// <summary>
    /// The string resource of the key with its placeholders filled by the parameters.
    /// </summary>
    public static string GetGenericString(string key, params object[] parameter)
    {
        return string.Format(GetString(key), parameter);
    }

    /// <summary>
    /// The text of an error code; the resource key is the code's name.
    /// </summary>
    public static string GetErrorString(this ErrorCode code, params object[] parameter)
    {
        return GetGenericString(code.ToString(), parameter);
    }

    /// <summary>
    /// The display text of a log tag; the resource key is "LogTag" and the tag's name.
    /// </summary>
    public static string GetLogTagString(this LogTag logTag)
    {
        return GetString($"LogTag{logTag}");
    }

    /// <summary>
    /// The progress text of the old client's uninstallation; the resource key is the message
    /// type's name.
    /// </summary>
    public static string GetUninstallString(this OldClientUninstallMessageType messageType, params object[] parameter)
    {
        return GetGenericString(messageType.ToString(), parameter);
    }

    /// <summary>
    /// The display text of a log level; the resource key is "LogLevel" and the level's name.
    /// </summary>
    public static string GetLogLevelString(this LogPageLevelEnum logLevel)
    {
        return GetString($"LogLevel{logLevel}");
    }

    /// <summary>
    /// The colour resource of the key as hex text (#AARRGGBB); a brush gives its colour.
    /// </summary>
    public static string GetHexColor(this string key)
    {
        return Application.Current?.TryFindResource(key) switch
        {
            Color color => color.ToString(),
            SolidColorBrush brush => brush.Color.ToString(),
            string hex => hex,
            _ => string.Empty
        };
    }

    /// <summary>
    /// The geometry resource of the key, or null when there is none.
    /// </summary>
    public static Geometry? GetGeometry(string key)
    {
        return Application.Current?.TryFindResource(key) as Geometry;
    }
}
