/*
 * Moves a WPF window so it lies inside the virtual screen and off every taskbar. It first clamps
 * the top and left edges, then the right and bottom edges, so the latter win when the window is
 * bigger than the virtual screen. Then, for each taskbar rectangle from
 * GetTaskBarLocationPerScreen, it pushes the window out of the overlap repeatedly until they no
 * longer intersect or the tries run out. Taskbar rectangles are inferred from the gap between each
 * screen's bounds and its working area.
 */
using SelraTix.Commons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelraTix.Shared.Presentation {
    public static class ShiftWindowOntoScreenHelper {
        public static void ShiftWindowOntoScreen(Window window) {

            if (window.Top < SystemParameters.VirtualScreenTop) {
                window.Top = SystemParameters.VirtualScreenTop;
            }

            if (window.Left < SystemParameters.VirtualScreenLeft) {
                window.Left = SystemParameters.VirtualScreenLeft;
            }

            // For example, with a virtual screen left of 0 and width of 1920, a window at left
            // 1800 with width 300 gets a new left of 1620.
            if (window.Left + window.Width > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth) {
                window.Left = SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft - window.Width;
            }

            if (window.Top + window.Height > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight) {
                window.Top = SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop - window.Height;
            }

            var taskBarLocationPerScreen = GetTaskBarLocationPerScreen();

            // Taskbars are handled one after another; an earlier taskbar is not tested again after
            // later moves.
            foreach (var taskBarLocation in taskBarLocationPerScreen) {
                // Window coordinates are truncated to whole pixels for System.Drawing.
                var windowLocation = new System.Drawing.Rectangle((int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height);

                // The counter is lowered before the test, so at most 24 moves are made per
                // taskbar.
                var maxTries = 25; // to break out of forever loop
                while (windowLocation.IntersectsWith(taskBarLocation)) {

                    maxTries--;
                    if (maxTries == 0) {
                        break;
                    }

                    var windowTaskBarIntersection = System.Drawing.Rectangle.Intersect(taskBarLocation, windowLocation);

                    // Moves sideways only when the overlap is narrower than the window. A taskbar
                    // at the left edge of its screen pushes the window right and any other pushes it left.
                    if (windowTaskBarIntersection.Width < window.Width || taskBarLocation.Contains(windowLocation)) {
                        if (taskBarLocation.Left == System.Windows.Forms.Screen.FromRectangle(taskBarLocation).Bounds.Left) {
                            window.Left = window.Left + windowTaskBarIntersection.Width;
                        }
                        else {
                            window.Left = window.Left - windowTaskBarIntersection.Width;
                        }
                    }

                    // Vertical moves follow the same rule: a taskbar whose top is at 0 pushes the
                    // window down, and any other pushes it up. For example, take a bottom taskbar
                    // at y 1040, 40 high and spanning the window's width, and a window with top
                    // 900 and height 200. The overlap is 40 high and as wide as the window, so
                    // only the vertical move applies and the top becomes 860.
                    if (windowTaskBarIntersection.Height < window.Height || taskBarLocation.Contains(windowLocation)) {
                        if (taskBarLocation.Top == 0) {
                            window.Top = window.Top + windowTaskBarIntersection.Height;
                        }
                        else {
                            window.Top = window.Top - windowTaskBarIntersection.Height;
                        }
                    }

                    // Rebuilt from the new position for the next intersection test.
                    windowLocation = new System.Drawing.Rectangle((int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height);
                }
            }
        }

        /// <summary>
        /// Gives one rectangle per screen whose working area differs from its bounds. The docked
        /// side is chosen in the order left, right, top, bottom, so only one taskbar edge per
        /// screen is reported.
        /// </summary>
        private static List<System.Drawing.Rectangle> GetTaskBarLocationPerScreen() {

            var taskBarLocationPerScreen = new List<System.Drawing.Rectangle>();

            foreach (var screen in System.Windows.Forms.Screen.AllScreens) {
                if (!screen.Bounds.Equals(screen.WorkingArea)) {
                    var rect = new System.Drawing.Rectangle();

                    // Gaps come from absolute coordinates; for example, a bounds left of 0 and a
                    // working area left of 60 give a left width of 60.
                    var leftDockedWidth = Math.Abs((Math.Abs(screen.Bounds.Left) - Math.Abs(screen.WorkingArea.Left)));
                    var topDockedHeight = Math.Abs((Math.Abs(screen.Bounds.Top) - Math.Abs(screen.WorkingArea.Top)));
                    // This is what remains of the width after the left gap and the working area,
                    // for example 1920 - 0 - 1860 = 60 for a right taskbar.
                    var rightDockedWidth = ((screen.Bounds.Width - leftDockedWidth) - screen.WorkingArea.Width);
                    var bottomDockedWidth = ((screen.Bounds.Height - topDockedHeight) - screen.WorkingArea.Height);

                    // Docked Left
                    if (leftDockedWidth > 0) {
                        rect.X = screen.Bounds.Left;
                        rect.Y = screen.Bounds.Top;
                        rect.Width = leftDockedWidth;
                        rect.Height = screen.Bounds.Height;
                    }
                    else if (rightDockedWidth > 0) // Docked Right
                      {
                        rect.X = screen.WorkingArea.Right;
                        rect.Y = screen.Bounds.Top;
                        rect.Width = rightDockedWidth;
                        rect.Height = screen.Bounds.Height;
                    }
                    else if (topDockedHeight > 0) // Docked Top(or possibly Top Left or Top Right)
                      {
                        rect.X = screen.WorkingArea.Left;
                        rect.Y = screen.Bounds.Top;
                        rect.Width = screen.WorkingArea.Width;
                        rect.Height = topDockedHeight;
                    }
                    else if (bottomDockedWidth > 0) // Docked Bottom(or possibly Bottom Left or Bottom Right)
                      {
                        rect.X = screen.WorkingArea.Left;
                        rect.Y = screen.WorkingArea.Bottom;
                        rect.Width = screen.WorkingArea.Width;
                        rect.Height = bottomDockedWidth;
                    }

                    // If none of the gaps is positive, the rectangle is still added, empty at the
                    // origin.
                    taskBarLocationPerScreen.Add(rect);
                }
            }

            return taskBarLocationPerScreen;

        }
    }
}
