/*
 * Holds logo image bytes converted to PNG, made from raw image bytes, from the first image taken
 * from a file, or from base64 text.
 */
using System;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit;

/// <summary>
/// Represents a logo source.
/// </summary>
public class LogoSource
{
    public LogoSource(byte[] source)
    {
        this.Source = IconExtractor.ImageToPngWithSignatureCorrection(source);
    }

    public LogoSource(string path)
    {
        using var logo = IconExtractor.ExtractImageAsStream(path, 0);
        // When nothing can be extracted, Source stays null.
        if (logo != null)
        {
            this.Source = IconExtractor.ImageToPngWithSignatureCorrection(logo.ToArray());
        }
    }

    public byte[] Source { get; }

    /// <summary>
    /// Creates a LogoSource from base64-encoded image data.
    /// </summary>
    public static LogoSource? CreateFromBase64DataUri(string? base64Data)
    {
        // Null or empty input gives null.
        if (string.IsNullOrEmpty(base64Data))
            return null;

        byte[] imageBytes;
        try
        {
            imageBytes = Convert.FromBase64String(base64Data);
        }
        catch
        {
            // The whole string is decoded as base64, so any text that is not valid base64 gives
            // null instead of an exception.
            return null;
        }

        return new LogoSource(imageBytes);
    }
}
