/*
 * Provides an attached Source property for WinUI Image and ImageIcon elements. It accepts a file
 * path, data URI, embedded resource name, base64 text or raw bytes. The change callback turns the
 * value into bytes synchronously, then starts an asynchronous load. That load decodes the bytes,
 * picks the frame whose area best fits the element's size, re-encodes it as PNG and loads it into
 * a BitmapImage, optionally decoded at the element's pixel size. A load whose Source has since
 * changed is dropped, and a failed load clears the image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;

namespace SelraTix.WinUI.Commons.Helpers;

public static class ImageHelpers
{
    /// <summary>
    /// Typed as object so that both strings and byte arrays can be set; every change runs
    /// OnSourceChanged.
    /// </summary>
    public static readonly DependencyProperty SourceProperty = DependencyProperty.RegisterAttached(
        "Source",
        typeof(object),
        typeof(ImageHelpers),
        new PropertyMetadata(null, OnSourceChanged)
    );

    public static object GetSource(DependencyObject d) => d.GetValue(SourceProperty);

    public static void SetSource(DependencyObject d, object value) =>
        d.SetValue(SourceProperty, value);

    /// <summary>
    /// On by default: the image is decoded at the element's size. Off decodes it at the chosen
    /// frame's own size. Set it before Source, which starts the load.
    /// </summary>
    public static readonly DependencyProperty UseDecodePixelSizeProperty = DependencyProperty.RegisterAttached(
        "UseDecodePixelSize",
        typeof(bool),
        typeof(ImageHelpers),
        new PropertyMetadata(true)
    );

    public static bool GetUseDecodePixelSize(DependencyObject d) => (bool)d.GetValue(UseDecodePixelSizeProperty);

    public static void SetUseDecodePixelSize(DependencyObject d, bool value) =>
        d.SetValue(UseDecodePixelSizeProperty, value);

    /// <summary>
    /// Returns the smallest frame whose area is at least the requested area, or the largest frame
    /// if none is that big. For example, a 32x32 request (1024) against 16x16, 48x48 and 256x256
    /// frames gives 48x48, and a 512x512 request gives 256x256. A non-positive dimension makes the
    /// target long.MaxValue, so the largest frame wins.
    /// </summary>
    private static async Task<BitmapFrame> SelectBestFrameAsync(
        BitmapDecoder decoder,
        System.Drawing.Size requestedSize
    )
    {
        long targetArea =
            requestedSize.Width > 0 && requestedSize.Height > 0 ?
                requestedSize.Width * requestedSize.Height
            :   long.MaxValue;

        BitmapFrame? bestLargerOrEqual = null;
        long bestLargerOrEqualArea = long.MaxValue;

        BitmapFrame? largestAvailable = null;
        long largestAvailableArea = 0;

        for (uint i = 0; i < decoder.FrameCount; i++)
        {
            BitmapFrame frame = await decoder.GetFrameAsync(i);
            long frameArea = (long)frame.PixelWidth * frame.PixelHeight;

            if (frameArea >= targetArea && frameArea < bestLargerOrEqualArea)
            {
                bestLargerOrEqual = frame;
                bestLargerOrEqualArea = frameArea;
            }

            if (frameArea > largestAvailableArea)
            {
                largestAvailable = frame;
                largestAvailableArea = frameArea;
            }
        }

        // With no frames both candidates are null and null comes back, which ToImageSourceAsync
        // checks for.
        return bestLargerOrEqual ?? largestAvailable!;
    }

    /// <summary>
    /// Needs a "data:" prefix and exactly two comma-separated parts. The second part is
    /// base64-decoded without checking the media type or a ";base64" marker, and a decode failure
    /// returns false with imageBytes left null.
    /// </summary>
    private static bool TryGetImageFromDataUri(string value, out byte[]? imageBytes)
    {
        imageBytes = null;

        if (string.IsNullOrEmpty(value))
            return false;

        if (!value.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
            return false;

        string[] splitted = value.Split(',', StringSplitOptions.RemoveEmptyEntries);
        if (splitted.Length != 2)
            return false;

        string data = splitted[1];
        if (string.IsNullOrEmpty(data))
            return false;

        try
        {
            imageBytes = Convert.FromBase64String(data);
        }
        catch
        {
            return false;
        }

        return true;
    }

    private static async Task SetImageSourceAsync(
        DependencyObject d,
        object source,
        byte[] imageBytes,
        System.Drawing.Size size
    )
    {
        // The source passed in is the value captured when the load began.
        try
        {
            BitmapImage img = await ToImageSourceAsync(imageBytes, size, GetUseDecodePixelSize(d));

            // Avoid race conditions if Source changed while loading
            if (GetSource(d) != source)
                return;

            ApplyImageSource(d, img);
        }
        catch
        {
            // Any decode or encode failure clears the image instead of keeping the previous one.
            ApplyImageSource(d, null!);
        }
    }

    private static async Task<BitmapImage> ToImageSourceAsync(
        byte[] imageBytes,
        System.Drawing.Size size,
        bool useDecodePixelSize = true
    )
    {
        using InMemoryRandomAccessStream ras = new InMemoryRandomAccessStream();

        // BitmapDecoder needs a random-access stream, and the seek rewinds to the start after the
        // write leaves the position at the end.
        await ras.WriteAsync(imageBytes.AsBuffer());
        ras.Seek(0);

        BitmapDecoder decoder = await BitmapDecoder.CreateAsync(ras);

        BitmapFrame? frame = await SelectBestFrameAsync(decoder, size);

        using InMemoryRandomAccessStream finalRas = new InMemoryRandomAccessStream();

        // Re-encoding just the chosen frame as PNG means BitmapImage sees that frame, not the
        // whole original file.
        if (frame != null)
        {
            SoftwareBitmap softwareBitmap = await frame.GetSoftwareBitmapAsync();

            BitmapEncoder encoder = await BitmapEncoder.CreateAsync(
                BitmapEncoder.PngEncoderId,
                finalRas
            );

            encoder.SetSoftwareBitmap(softwareBitmap);
            await encoder.FlushAsync();

            finalRas.Seek(0);
            softwareBitmap = null!;
        }
        else
        {
            // Without a frame, the original bytes go to BitmapImage unchanged.
            await finalRas.WriteAsync(imageBytes.AsBuffer());
            finalRas.Seek(0);
        }

        var image = new BitmapImage();

        // Both decode dimensions are set only when the option is on and both are positive.
        // Otherwise BitmapImage decodes at the PNG's own pixel size.
        if (useDecodePixelSize && size.Height > 0 && size.Width > 0)
        {
            image.DecodePixelHeight = size.Height;
            image.DecodePixelWidth = size.Width;
        }

        await image.SetSourceAsync(finalRas);
        return image;
    }

    private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Throws for elements that are not FrameworkElements, yet only Image and ImageIcon ever
        // receive a source.
        if (d is not FrameworkElement fe)
            throw new ArgumentException("Can be attached only to a FrameworkElement.");

        object source = GetSource(d);

        if (source is null || (source is string s && string.IsNullOrEmpty(s)))
        {
            ApplyImageSource(d, null!);
            return;
        }

        // A zero width or height returns without loading or clearing, so any earlier image stays
        // shown.
        double width = fe.Width;
        if (width == 0)
            return;

        double height = fe.Height;
        if (height == 0)
            return;

        byte[] imageBytes;
        // Strings are tried in this order: an existing file path, a data URI, a manifest resource
        // name in the entry assembly, and last raw base64.
        if (source is string strValue)
        {
            if (File.Exists(strValue))
            {
                imageBytes = File.ReadAllBytes(strValue);
            }
            else if (TryGetImageFromDataUri(strValue, out byte[]? dataUriBytes))
            {
                imageBytes = dataUriBytes!;
            }
            else
            {
                using Stream? resStream = Assembly
                    .GetEntryAssembly()!
                    .GetManifestResourceStream(strValue);

                if (resStream is not null)
                {
                    using MemoryStream ms =
                        resStream as MemoryStream ?? new MemoryStream();
                    // A resource that is already a MemoryStream is used as is. Any other stream is
                    // copied in. ToArray returns the whole contents whatever the position.
                    if (resStream is not MemoryStream)
                    {
                        resStream.CopyTo(ms);
                        ms.Position = 0;
                    }
                    imageBytes = ms.ToArray();
                }
                else
                {
                    // Invalid base64 clears the image here, since this runs synchronously from the
                    // property change, outside the catch in SetImageSourceAsync.
                    try
                    {
                        imageBytes = Convert.FromBase64String(strValue);
                    }
                    catch (FormatException)
                    {
                        ApplyImageSource(d, null!);
                        return;
                    }
                }
            }
        }
        else if (source is byte[] bytes)
        {
            imageBytes = bytes;
        }
        else
        {
            // Types other than string and byte[] throw from the property-change callback.
            throw new ArgumentException("Invalid source.");
        }

        // The returned task is discarded because SetImageSourceAsync catches its own exceptions.
        // The size is truncated to int, so a width of 47.9 becomes 47.
        _ = SetImageSourceAsync(d, source, imageBytes, new System.Drawing.Size((int)width, (int)height));
    }

    /// <summary>
    /// Other element types are ignored, and a null bitmap clears the shown image.
    /// </summary>
    private static void ApplyImageSource(DependencyObject d, BitmapImage bitmapImage)
    {
        if (d is ImageIcon imageIcon)
        {
            imageIcon.Source = bitmapImage;
        }
        else if (d is Image image)
        {
            image.Source = bitmapImage;
        }
    }
}
