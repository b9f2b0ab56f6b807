using System;
using System.Diagnostics;
using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using SelraTix.Commons;

namespace SelraTix.WinUI.Commons
{
    /// <summary>
    /// Helpers for windows whose content is extended into the title bar, so the app draws the
    /// title and icon itself.
    /// </summary>
    public static class WindowExtensions
    {
        /// <summary>
        /// Shows the window's title (the program's product name when the window has none) and the
        /// program's icon in the given title bar elements.
        /// </summary>
        public static void SetWidowTitleAndIcon(this Window window, TextBlock title, Image icon)
        {
            var programPath = Environment.ProcessPath;
            if (string.IsNullOrEmpty(window.Title) && programPath is not null)
            {
                window.Title = FileVersionInfo.GetVersionInfo(programPath).ProductName ?? string.Empty;
            }

            title.Text = window.Title;

            if (programPath is null)
                return;

            try
            {
                using var iconStream = IconExtractor.ExtractIconAsStream(programPath, 0);
                if (iconStream is null)
                    return;
                var bitmap = new BitmapImage();
                bitmap.SetSource(iconStream.ToArray().AsBuffer().AsStream().AsRandomAccessStream());
                icon.Source = bitmap;
            }
            catch
            {
                // A program without an icon keeps the empty image.
            }
        }

        /// <summary>
        /// With content extended into the title bar, the caption buttons keep the system's
        /// background; making it transparent lets the app's title bar show behind them.
        /// </summary>
        public static void ApplyTitleBarActionButtonBackgroundCorrection(this AppWindow appWindow)
        {
            appWindow.TitleBar.ButtonBackgroundColor = Colors.Transparent;
            appWindow.TitleBar.ButtonInactiveBackgroundColor = Colors.Transparent;
        }
    }
}
