/*
 * Moves a WPF window so that it lies inside the virtual screen, the box spanning all monitors, and
 * then pushes it off any taskbar. The edges are clamped top and left first, then right and bottom.
 * For a window larger than the virtual screen, the later clamp wins and the top or left edge can
 * end up outside. GetTaskBarLocationPerScreen then gives one rectangle per screen with a reserved
 * strip. The window is shifted by its overlap with each rectangle in turn, at most 24 times per
 * taskbar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using Point = System.Windows.Point;

namespace SelraTix.Shared.Presentation
{
    public static class ShiftWindowOntoScreenHelper
    {

        public static void ShiftWindowOntoScreen(Window window)
        {
            if (window.Top < SystemParameters.VirtualScreenTop)
                window.Top = SystemParameters.VirtualScreenTop;

            if (window.Left < SystemParameters.VirtualScreenLeft)
                window.Left = SystemParameters.VirtualScreenLeft;

            if ((window.Left + window.Width) > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
                window.Left = ((SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft) - window.Width);

            if ((window.Top + window.Height) > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
                window.Top = ((SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop) - window.Height);

            var taskBars = GetTaskBarLocationPerScreen();

            foreach (var taskBarRect in taskBars)
            {
                var windowBounds = new System.Drawing.Rectangle((int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height);
                // The counter is decremented before the check, so at most 24 shifts happen before
                // the loop gives up on this taskbar.
                var counter = 25;
                while (windowBounds.IntersectsWith(taskBarRect))
                {
                    counter--;
                    if (counter == 0)
                        break;

                    var intersection = System.Drawing.Rectangle.Intersect(taskBarRect, windowBounds);
                    // The window moves sideways only when the overlap is narrower than the window,
                    // or when the taskbar holds it entirely. For example, an 800-wide window
                    // overlapping a left taskbar by 30 gives an intersection width of 30, and the
                    // window moves right by 30.
                    if (intersection.Width < window.Width || taskBarRect.Contains(windowBounds))
                    {
                        // A taskbar at the left edge of its screen moves the window right; any
                        // other taskbar moves it left.
                        if (taskBarRect.Left == Screen.FromRectangle(taskBarRect).Bounds.Left)
                            window.Left += intersection.Width;
                        else
                            window.Left -= intersection.Width;

                    }

                    // A full-height side taskbar overlaps the window's whole height, so this test
                    // fails and no vertical shift follows. A bottom taskbar overlapping by 40
                    // moves the window up 40. Only a taskbar at y = 0 counts as top.
                    if (intersection.Height < window.Height || taskBarRect.Contains(windowBounds))
                    {
                        if (taskBarRect.Top == 0)
                            window.Top += intersection.Height;
                        else
                            window.Top -= intersection.Height;
                    }

                    // The bounds are rebuilt so that the while test sees the shifted position.
                    windowBounds = new System.Drawing.Rectangle((int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height);
                }
            }
        }

        private static List<System.Drawing.Rectangle> GetTaskBarLocationPerScreen()
        {
            var result = new List<System.Drawing.Rectangle>();
            foreach (var screen in Screen.AllScreens)
            {
                // A screen whose working area equals its bounds has no reserved strip and adds
                // nothing.
                if (!screen.Bounds.Equals(screen.WorkingArea))
                {
                    var rect = new System.Drawing.Rectangle();

                    var leftMonitor = screen.Bounds.Left;
                    var taskbarLeft = screen.WorkingArea.Left;

                    var topMonitor = screen.Bounds.Top;
                    var taskbarTop = screen.WorkingArea.Top;

                    // Example: Bounds.Left -1920 and WorkingArea.Left -1860 give 60, a 60-wide
                    // strip at the left. With equal left and top edges, a 1920x1080 screen with a
                    // 1920x1040 working area gives XOffset 0, rightOffset 0, YOffset 0 and
                    // bottomOffset 40.
                    var XOffset = Math.Abs(Math.Abs(leftMonitor) - Math.Abs(taskbarLeft));
                    var YOffset = Math.Abs(Math.Abs(topMonitor) - Math.Abs(taskbarTop));

                    var rightOffset = screen.Bounds.Width - XOffset - screen.WorkingArea.Width;
                    var bottomOffset = screen.Bounds.Height - YOffset - screen.WorkingArea.Height;

                    // Only the first positive side is used, in the order left, right, top, bottom.
                    // The earlier example yields the rectangle (0, 1040, 1920, 40).
                    if (XOffset > 0)
                    {
                        rect.X = screen.Bounds.Left;
                        rect.Y = screen.Bounds.Top;
                        rect.Width = XOffset;
                        rect.Height = screen.Bounds.Height;
                    }
                    else if (rightOffset > 0)
                    {
                        rect.X = screen.WorkingArea.Right;
                        rect.Y = screen.Bounds.Top;
                        rect.Width = rightOffset;
                        rect.Height = screen.Bounds.Height;
                    }
                    else if (YOffset > 0)
                    {
                        rect.X = screen.WorkingArea.Left;
                        rect.Y = screen.Bounds.Top;
                        rect.Width = screen.WorkingArea.Width;
                        rect.Height = YOffset;
                    }
                    else if (bottomOffset > 0)
                    {
                        rect.X = screen.WorkingArea.Left;
                        rect.Y = screen.WorkingArea.Bottom;
                        rect.Width = screen.WorkingArea.Width;
                        rect.Height = bottomOffset;
                    }
                    // If no branch matched, the zero-size rectangle is still added. It intersects
                    // nothing, so it never moves the window.
                    result.Add(rect);
                }
            }

            return result;
        }
    }
}
