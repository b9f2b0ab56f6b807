/*
 * Restores and saves a window's size, position and state. Setup fills a settings object through
 * loadCallback, shrinks it to the virtual screen and pulls it back so the window is mostly on
 * screen. It then applies the settings to the window and hooks Closing to copy the final geometry
 * back and pass it to saveCallback. The same settings instance is shared by loading, applying and
 * the closing handler.
 */
using System;
using System.Windows;

namespace SelraTix.WPF.Commons
{
    #region WindowStartupPostionManager
    public static class WindowStartupPostionManager
    {
        #region Setup
        /// <summary>
        /// Fitting the size comes before moving because MoveIntoView uses the fitted height and
        /// width; with a null loadCallback, the position stays (0, 0), which SetupWindow treats as
        /// centring.
        /// </summary>
        public static void Setup(Window window, Action<WindowStartupPostionSettings> loadCallback, Action<WindowStartupPostionSettings> saveCallback)
        {
            var settings = new WindowStartupPostionSettings();

            loadCallback?.Invoke(settings);

            SizeToFit(settings);

            MoveIntoView(settings);

            SetupWindow(window, settings, saveCallback);
        }
        #endregion

        #region SizeToFit
        static void SizeToFit(WindowStartupPostionSettings settings)
        {
            // Only sizes larger than the virtual screen shrink, leaving a 100-unit margin.
            // Example: screen height 1080 and stored 1200 give 980; a stored 1080 stays 1080.
            if (settings.WindowHeight > SystemParameters.VirtualScreenHeight)
            {
                settings.WindowHeight = SystemParameters.VirtualScreenHeight - 100;
            }
            if (settings.WindowWidth > SystemParameters.VirtualScreenWidth)
            {
                settings.WindowWidth = SystemParameters.VirtualScreenWidth - 100;
            }
        }
        #endregion

        #region MoveIntoView
        static void MoveIntoView(WindowStartupPostionSettings settings)
        {
            // A window counts as off-screen when more than half its height lies below the bottom
            // edge, and it is then aligned flush with that edge. Example: screen top 0, height
            // 1080, window height 600, top 900: 900 + 300 > 1080, so top becomes 480.
            if (settings.WindowTop + (settings.WindowHeight/2) > SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop)
            {
                settings.WindowTop = SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop - settings.WindowHeight;
            }

            if (settings.WindowLeft + (settings.WindowWidth/2) > SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft)
            {
                settings.WindowLeft = SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft - settings.WindowWidth;
            }

            // The top and left clamps run last, so the top-left corner never ends above or left of
            // the virtual screen.
            if (settings.WindowTop < SystemParameters.VirtualScreenTop)
            {
                settings.WindowTop = SystemParameters.VirtualScreenTop;
            }

            if (settings.WindowLeft < SystemParameters.VirtualScreenLeft)
            {
                settings.WindowLeft = SystemParameters.VirtualScreenLeft;
            }
        }
        #endregion
        
        #region SetupWindow
        static void SetupWindow(Window window, WindowStartupPostionSettings settings, Action<WindowStartupPostionSettings>? saveCallback)
        {
            // (0, 0) means no saved position and centres the window, so a window saved at exactly
            // (0, 0) is also centred.
            if (settings.WindowTop == 0 && settings.WindowLeft == 0)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                window.Top = settings.WindowTop;
                window.Left = settings.WindowLeft;
            }
            window.Height = settings.WindowHeight;
            window.Width = settings.WindowWidth;
            window.WindowState = settings.WindowState;

            // The closing handler writes the current geometry into the shared settings object
            // before handing it to saveCallback.
            window.Closing += delegate
            {
                //Save the preferences before closing
                settings.WindowHeight = window.Height;
                settings.WindowWidth = window.Width;
                settings.WindowTop = window.Top;
                settings.WindowLeft = window.Left;
                settings.WindowState = window.WindowState;

                // A minimized window is not saved, so the last persisted values stay, although the
                // in-memory settings are still updated.
                if (window.WindowState != WindowState.Minimized)
                {
                    saveCallback?.Invoke(settings);
                }
            };
        }
        #endregion
    }
    #endregion

    #region WindowStartupPostionSettings
    /// <summary>
    /// Plain holder for the persisted values; WindowState defaults to Normal and the numbers to 0.
    /// </summary>
    public class WindowStartupPostionSettings
    {
        public double WindowTop { get; set; }
        public double WindowLeft { get; set; }
        public double WindowHeight { get; set; }
        public double WindowWidth { get; set; }
        public WindowState WindowState { get; set; }
    }
    #endregion
}
