using System;
using System.Globalization;
using Windows.UI;

namespace MasterWrapper.UI.Helpers;

/// <summary>
/// The toolkit's accent colours are PowerShell hex numbers: 0xAARRGGBB (or 0xRRGGBB, opaque).
/// </summary>
internal static class ColorExtensions
{
    /// <summary>
    /// Reads "0xFF0078D7", "#FF0078D7" or "0078D7"; empty or unreadable text gives opaque black, the
    /// picker's starting colour.
    /// </summary>
    public static Color HexColorToColor(this string? hexColor)
    {
        var hex = hexColor?.Trim() ?? string.Empty;
        if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
        {
            hex = hex[2..];
        }
        else if (hex.StartsWith('#'))
        {
            hex = hex[1..];
        }

        if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
        {
            var alpha = hex.Length == 8 ? (byte)(value >> 24) : (byte)0xFF;
            return Color.FromArgb(alpha, (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        return Color.FromArgb(0xFF, 0, 0, 0);
    }

    public static string ColorToHexColor(this Color color)
    {
        return $"0x{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
    }
}
