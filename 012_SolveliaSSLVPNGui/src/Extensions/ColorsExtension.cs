using System.Windows.Media;

namespace Solvelia.SSLVPN.Gui.Extensions;

/// <summary>
/// Turns hex colour text into a <see cref="Color"/>.
/// </summary>
public static class ColorsExtension
{
    /// <summary>
    /// Parses "#RRGGBB" or "#AARRGGBB"; the colour is made opaque unless <paramref name="keepAlpha"/>
    /// is set. Empty text gives transparent.
    /// </summary>
    public static Color ConvertToColor(this string hexColor, bool keepAlpha = false)
    {
        if (string.IsNullOrEmpty(hexColor))
        {
            return Colors.Transparent;
        }

        var color = (Color)ColorConverter.ConvertFromString(hexColor);

        if (!keepAlpha)
        {
            color.A = byte.MaxValue;
        }

        return color;
    }
}
