using System;
using System.Windows;

namespace SelraTix.Presentation
{
	/// <summary>
	/// Allows storing and restoring a window's last position / size.
	/// </summary>
	public class WindowStartupPostionManager
	{
		public double WindowTop { get; set; }

		public double WindowLeft { get; set; }

		public double WindowHeight { get; set; }

		public double WindowWidth { get; set; }

		public WindowState WindowState { get; set; }

		private WindowStartupPostionManager()
		{
		}

		public static void Setup(Window window, Action<WindowStartupPostionManager> loadCallback, Action<WindowStartupPostionManager> saveCallback)
		{
			WindowStartupPostionManager settings = new WindowStartupPostionManager();

			// The load callback fills the stored values before they are clamped to the current
			// screens.
			loadCallback.Invoke(settings);

			SizeToFit(settings);
			// Runs after SizeToFit, so the clamp uses a window no larger than the virtual screen.
			MoveIntoView(settings);
			SetupWindow(window, settings, saveCallback);
		}

		private static void SizeToFit(WindowStartupPostionManager settings)
		{
			// Ensure that the window is not larger than the entire virtual screen
			if (settings.WindowHeight > SystemParameters.VirtualScreenHeight)
			{
				settings.WindowHeight = SystemParameters.VirtualScreenHeight;
			}

			if (settings.WindowWidth > SystemParameters.VirtualScreenWidth)
			{
				settings.WindowWidth = SystemParameters.VirtualScreenWidth;
			}
		}

		private static void MoveIntoView(WindowStartupPostionManager settings)
		{
			// Ensure that the window is completely visible on the screen (e.g. not hidden beyond the right or lower border)
			if (settings.WindowTop + (settings.WindowHeight / 2) > SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop)
			{
				// Moves the window so its bottom edge lies on the screen's bottom edge.
				settings.WindowTop = SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop - settings.WindowHeight;
			}

			if (settings.WindowLeft + (settings.WindowWidth / 2) > SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft)
			{
				settings.WindowLeft = SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft - settings.WindowWidth;
			}

			// Ensure that the window is completely visible on the screen (e.g. not hidden beyond the left or upper border)
			if (settings.WindowTop < SystemParameters.VirtualScreenTop)
			{
				settings.WindowTop = SystemParameters.VirtualScreenTop;
			}

			if (settings.WindowLeft < SystemParameters.VirtualScreenLeft)
			{
				settings.WindowLeft = SystemParameters.VirtualScreenLeft;
			}
		}

		private static void SetupWindow(Window window, WindowStartupPostionManager settings, Action<WindowStartupPostionManager> saveCallback)
		{
			// First startup?
			if (settings.WindowTop == 0 && settings.WindowLeft == 0)
			{
				// Set initial initialization
				window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
			else
			{
				// Restore last position
				window.Top = settings.WindowTop;
				window.Left = settings.WindowLeft;
				window.Height = settings.WindowHeight;
				window.Width = settings.WindowWidth;
				window.WindowState = settings.WindowState;
			}

			window.Closing += (o, e) =>
			{
				settings.WindowHeight = window.Height;
				settings.WindowWidth = window.Width;
				settings.WindowTop = window.Top;
				settings.WindowLeft = window.Left;
				settings.WindowState = window.WindowState;
				// Nothing is saved when the window closes minimized, so the last saved position
				// stays.
				if (window.WindowState != WindowState.Minimized)
				{
					saveCallback(settings);
				}
			};
		}
	}
}
