/*
 * Moves a WPF window so it lies inside the virtual screen that spans all monitors, then nudges it
 * off any taskbar area. The virtual-screen clamp runs first. Then each taskbar rectangle from
 * GetTaskBarLocationPerScreen is tested against the window's current bounds, and the window is
 * shifted by the overlap until it no longer intersects or the attempt limit runs out. Taskbar
 * areas are derived from the difference between each screen's Bounds and WorkingArea.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace SelraTix.Shared.Presentation;

public static class ShiftWindowOntoScreenHelper
{
    public static void ShiftWindowOntoScreen(Window window)
    {
        // move window within screen space
        if (window.Top < SystemParameters.VirtualScreenTop)
        {
            window.Top = SystemParameters.VirtualScreenTop;
        }
        if (window.Left < SystemParameters.VirtualScreenLeft)
        {
            window.Left = SystemParameters.VirtualScreenLeft;
        }
        // The right and bottom checks run after the left and top ones, so a window larger than the
        // virtual screen ends up aligned to the right or bottom edge, with its left or top off
        // screen.
        if (window.Left + window.Width > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
        {
            window.Left = SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft - window.Width;
        }
        if (window.Top + window.Height > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
        {
            window.Top = SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop - window.Height;
        }

        // move window out of TaskBar area
        foreach (var taskBarSpace in GetTaskBarLocationPerScreen())
        {
            // Window coordinates are truncated to int for the System.Drawing rectangle test, and
            // the rectangle is rebuilt after every move.
            var rectWindow = new Rectangle((int) window.Left, (int) window.Top, (int) window.Width, (int) window.Height);
            // Caps the moves at 24 per taskbar: count reaches zero and breaks on the 25th pass, so
            // shifts that keep overlapping cannot loop forever.
            var count = 25;

            while (rectWindow.IntersectsWith(taskBarSpace))
            {
                count--;
                if (count == 0)
                {
                    break;
                }

                var rectIntersection = Rectangle.Intersect(taskBarSpace, rectWindow);

                // A horizontal shift applies when the overlap is narrower than the window, or when
                // the taskbar contains the window entirely; e.g. a 60-pixel left-edge taskbar
                // covering the first 40 pixels of the window moves it right by 40.
                if (rectIntersection.Width < window.Width || taskBarSpace.Contains(rectWindow))
                {
                    // A taskbar at the left edge of its screen moves the window right;
                    // otherwise it moves left. Top works the same way vertically.
                    if (taskBarSpace.Left == Screen.FromRectangle(taskBarSpace).Bounds.Left)
                    {
                        window.Left += rectIntersection.Width;
                    }
                    else
                    {
                        window.Left -= rectIntersection.Width;
                    }
                }

                if (rectIntersection.Height < window.Height || taskBarSpace.Contains(rectWindow))
                {
                    // A taskbar whose top is at coordinate zero pushes the window down by the
                    // overlap height; any other taskbar pushes it up.
                    if (taskBarSpace.Top == 0)
                    {
                        window.Top += rectIntersection.Height;
                    }
                    else
                    {
                        window.Top -= rectIntersection.Height;
                    }
                }

                rectWindow = new Rectangle((int) window.Left, (int) window.Top, (int) window.Width, (int) window.Height);
            }
        }
    }

    /// <summary>
    /// Returns one rectangle for each screen whose working area differs from its bounds, placed on
    /// the first docked side found, in the order left, right, top, bottom. If none of the four
    /// sizes is positive, the empty rectangle is still added.
    /// </summary>
    private static List<Rectangle> GetTaskBarLocationPerScreen()
    {
        var taskBarSpace = new List<Rectangle>();

        // taskbar screen space
        foreach (var screen in Screen.AllScreens)
        {
            if (!screen.Bounds.Equals(screen.WorkingArea))
            {
                var rect = new Rectangle();
                // The left and top dock sizes are the gap between the bounds edge and the
                // working-area edge; e.g. a bounds left of -1920 and a working left of -1860 give
                // 60. The right and bottom sizes are whatever remains after subtracting that gap
                // and the working-area size.
                var leftDockedWidth = Math.Abs(Math.Abs(screen.Bounds.Left) - Math.Abs(screen.WorkingArea.Left));
                var topDockedHeight = Math.Abs(Math.Abs(screen.Bounds.Top) - Math.Abs(screen.WorkingArea.Top));
                var rightDockedWidth = screen.Bounds.Width - leftDockedWidth - screen.WorkingArea.Width;
                var bottomDockedHeight = screen.Bounds.Height - topDockedHeight - screen.WorkingArea.Height;
                if (leftDockedWidth > 0)
                {
                    rect.X = screen.Bounds.Left;
                    rect.Y = screen.Bounds.Top;
                    rect.Width = leftDockedWidth;
                    rect.Height = screen.Bounds.Height;
                }
                else if (rightDockedWidth > 0)
                {
                    rect.X = screen.WorkingArea.Right;
                    rect.Y = screen.Bounds.Top;
                    rect.Width = rightDockedWidth;
                    rect.Height = screen.Bounds.Height;
                }
                else if (topDockedHeight > 0)
                {
                    rect.X = screen.WorkingArea.Left;
                    rect.Y = screen.Bounds.Top;
                    rect.Width = screen.WorkingArea.Width;
                    rect.Height = topDockedHeight;
                }
                else if (bottomDockedHeight > 0)
                {
                    rect.X = screen.WorkingArea.Left;
                    rect.Y = screen.WorkingArea.Bottom;
                    rect.Width = screen.WorkingArea.Width;
                    rect.Height = bottomDockedHeight;
                }

                taskBarSpace.Add(rect);
            }
        }

        return taskBarSpace;
    }
}
