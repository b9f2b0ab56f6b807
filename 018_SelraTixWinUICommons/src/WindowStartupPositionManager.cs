/*
 * Restores a window's saved size, position and maximized state at startup, and saves them back
 * when the window closes. Setup picks a display (the saved DisplayId, or the primary display),
 * shrinks the saved size to fit its work area, pulls the saved position into view, and then
 * applies the result. The settings object is shared state: these steps change it in place before
 * it is applied, and the Closing handler later writes the final geometry and display into it and
 * calls Save.
 */
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;

namespace SelraTix.WinUI.Commons;

public static class WindowStartupPositionManager
{
    /// <summary>
    /// Order matters here, because MoveIntoView works from the width and height that SizeToFit may
    /// already have reduced.
    /// </summary>
    public static void Setup(
        Window window,
        IWindowStartupPositionSettings settings)
    {
        var displayArea = GetDisplayArea(settings);
        SizeToFit(displayArea, settings);
        MoveIntoView(displayArea, settings);
        SetupWindow(window, displayArea, settings);
    }

    private static void SizeToFit(
        DisplayArea displayArea,
        IWindowStartupPositionSettings settings)
    {
        // A null size compares false, so it stays null. Example: a work area 1080 high and a saved
        // height of 1200 gives a height of 980.
        if (settings.WindowHeight > displayArea.WorkArea.Height)
        {
            settings.WindowHeight = displayArea.WorkArea.Height - 100;
        }
        if (settings.WindowWidth > displayArea.WorkArea.Width)
        {
            settings.WindowWidth = displayArea.WorkArea.Width - 100;
        }
    }

    private static void MoveIntoView(
        DisplayArea displayArea,
        IWindowStartupPositionSettings settings)
    {
        var width = displayArea.WorkArea.Width;
        var height = displayArea.WorkArea.Height;
        var x = displayArea.WorkArea.X;
        var y = displayArea.WorkArea.Y;

        //try to move the window into view
        //y
        if (settings.WindowTop + settings.WindowHeight / 2 > height + y)
        {
            // This runs when more than half the window lies below the work area's bottom edge, and
            // it aligns the window's bottom to that edge. Example: work area Y 0, height 1040,
            // window 600 high at top 800 gives 800 + 300 > 1040, so the top becomes 440.
            settings.WindowTop = (height + y) - settings.WindowHeight;
        }
        //x
        if (settings.WindowLeft + settings.WindowWidth / 2 > width + x)
        {
            settings.WindowLeft = (width + x) - settings.WindowWidth;
        }

        //move back into view
        //y
        if (settings.WindowTop < y)
        {
            // These clamps run last, so when the window is taller or wider than the work area, the
            // top and left edges win over the bottom and right alignment above.
            settings.WindowTop = y;
        }
        //x
        if (settings.WindowLeft < x)
        {
            settings.WindowLeft = x;
        }
    }

    private static void SetupWindow(
        Window window,
        DisplayArea displayArea,
        IWindowStartupPositionSettings settings)
    {
        var appWindow = window.AppWindow;

        if (
            settings.WindowHeight is not null &&
            settings.WindowWidth is not null &&
            settings.WindowTop is not null &&
            settings.WindowLeft is not null)
        {
            // All four values were checked for null just above, so the ?? 0 fallbacks only satisfy
            // the nullable types.
            appWindow.MoveAndResize(new(
                settings.WindowLeft ?? 0,
                settings.WindowTop ?? 0,
                settings.WindowWidth ?? 0,
                settings.WindowHeight ?? 0
                ));
        }
        else if (
            settings.WindowHeight is not null &&
            settings.WindowWidth is not null)
        {
            // When only the size is saved, the window is centred using the work area's size.
            // Example: a 1920 wide area and a 1200 wide window give x = 360.
            var x = (displayArea.WorkArea.Width - settings.WindowWidth.Value) / 2;
            var y = (displayArea.WorkArea.Height - settings.WindowHeight.Value) / 2;
            appWindow.MoveAndResize(new(
                x,
                y,
                settings.WindowWidth ?? 0,
                settings.WindowHeight ?? 0
                ));
        }
        // The maximize step runs even when no saved size exists and the window keeps its default
        // placement.
        if (settings.WindowState == WindowState.Maximized)
        {
            if (appWindow.Presenter is OverlappedPresenter presenter)
            {
                presenter.Maximize();
            }
        }

        // The state is read from the presenter at close, so a maximized window is restored
        // maximized on the next start.
        appWindow.Closing += (o, e) =>
        {
            if (appWindow.Presenter is OverlappedPresenter presenter)
            {
                settings.WindowState = presenter.State switch
                {
                    OverlappedPresenterState.Maximized => WindowState.Maximized,
                    OverlappedPresenterState.Minimized => WindowState.Minimized,
                    _ => WindowState.Restored
                };
            }
            if (settings.WindowState == WindowState.Minimized)
            {
                // When minimized, only the in-memory state changes; the geometry is not
                // overwritten and Save is not called.
                return;
            }

            var width = appWindow.Size.Width;
            var height = appWindow.Size.Height;
            var x = appWindow.Position.X;
            var y = appWindow.Position.Y;

            settings.WindowHeight = height;
            settings.WindowWidth = width;
            settings.WindowTop = y;
            settings.WindowLeft = x;

            // The stored display is the one the window is on when it closes.
            settings.DisplayId = DisplayArea.GetFromWindowId(appWindow.Id, DisplayAreaFallback.Nearest).DisplayId.Value;
            settings.Save();
        };
    }

    private static DisplayArea GetDisplayArea(IWindowStartupPositionSettings settings)
    {
        if (settings.DisplayId is not null)
        {
            try
            {
                var id = settings.DisplayId.Value;
                var displayArea = DisplayArea.GetFromDisplayId(new(id));
                // A display that is no longer found, or any exception from the lookup, falls back
                // to the primary display.
                if (displayArea == null)
                {
                    return DisplayArea.Primary;
                }
                return displayArea;
            }
            catch
            {
                return DisplayArea.Primary;
            }
        }
        return DisplayArea.Primary;
    }


}
