/*
 * The updater's main window docks itself just above the bottom-right corner of the primary
 * screen's work area unless the user has dragged it. It hides to a tray icon when minimized, and
 * refuses to close while the view model shows the progress or process-conflicts page. A Win32 hook
 * added on load watches system move commands, so user drags can be told apart from the window's
 * own repositioning. Changes to the view model's Content toggle the close button and the
 * system-menu style bit, and restore the window from the tray for pages that need attention.
 */
using System.ComponentModel;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

using SelraTix.Updater.Api;
using SelraTix.Updater.Api.Config;

namespace SelraTix.Updater.UI {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {
        /// <summary>
        /// SC_MASK clears the low four bits of a WM_SYSCOMMAND wParam, which the system uses
        /// internally, so a move started by mouse or keyboard still compares equal to SC_MOVE.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        private const int WM_EXITSIZEMOVE = 0x0232;
        private const int SC_MOVE = 0xF010;
        private const int SC_MASK = 0xFFF0;


        private readonly UpdaterConfig _updaterConfig;

        private readonly NotifyIcon _notifyIcon;

        private HwndSource? _hwndSource;

        /// <summary>
        /// Latched once a location change happens during a user move, and never reset afterwards.
        /// </summary>
        private bool _wasMovedByUser;

        /// <summary>
        /// True only between an SC_MOVE command and the WM_EXITSIZEMOVE that ends the move loop.
        /// </summary>
        private bool _isMovedByUser;


        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "The naming is a reflection of the WIndows API's naming.")]
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetWindowLong(IntPtr hwnd, int nIndex);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SetWindowLong(IntPtr hwnd, int nIndex, int dwNewLong);

        /// <summary>
        /// WS_SYSMENU controls the caption's system menu and close box in the GWL_STYLE word.
        /// </summary>
        private const int GWL_STYLE = -16;

        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "The naming is a reflection of the WIndows API's naming.")]
        private const int WS_SYSMENU = 0x80000;


        public MainWindow(UpdaterConfig updaterConfig) {
            InitializeComponent();

            _updaterConfig = updaterConfig;

            DataContextChanged += MainWindow_DataContextChanged;
            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;
            Closed += MainWindow_Closed;
            SizeChanged += MainWindow_SizeChanged;
            LocationChanged += MainWindow_LocationChanged;
            StateChanged += MainWindow_StateChanged;


            // The logo is resolved relative to the entry assembly's folder, so it does not depend
            // on the current directory.
            string logoPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location)!, _updaterConfig.General.AppLogo);
            _notifyIcon = new NotifyIcon() {
                Icon = new Icon(logoPath),
                Visible = false,
                Text = _updaterConfig.General.AppName + " Updater",
            };


            // Restoring to Normal raises StateChanged, which hides the tray icon again.
            _notifyIcon.Click += (object sender, EventArgs args) => {
                Show();
                WindowState = WindowState.Normal;
            };


            FocusVisualStyleRemover.Execute();

            Title = "Update available";
        }


        private void MainWindow_Loaded(object sender, RoutedEventArgs e) {
            // The window handle exists only once the window is loaded, so the hook cannot be added
            // in the constructor.
            _hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            _hwndSource.AddHook(WndProc);
        }

        private void MainWindow_Closing(object? sender, CancelEventArgs e) {
            // This also catches Alt+F4 and the close commands, because every close path raises
            // Closing.
            if ((this.DataContext is MainWindowViewModel mvm) && !CanCloseWindow(mvm)) {
                e.Cancel = true;
            }
        }

        private void MainWindow_Closed(object? sender, EventArgs e) {
            _hwndSource?.Dispose();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            switch (msg) {
                case WM_SYSCOMMAND:
                    // For example, a caption drag sends 0xF012, which masks to 0xF010.
                    if ((wParam.ToInt32() & SC_MASK) == SC_MOVE) {
                        _isMovedByUser = true;
                    }
                    break;
                case WM_EXITSIZEMOVE:
                    _isMovedByUser = false;
                    break;
            }

            // handled is left false, so every message still reaches default processing.
            return IntPtr.Zero;
        }

        private void MainWindow_LocationChanged(object? sender, EventArgs e) {
            if (_isMovedByUser) {
                _wasMovedByUser = true;
            }
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e) {
            // The taskbar size is taken as the screen size minus the work area. For example, on a
            // 1920x1080 screen with a 1920x1040 work area and a 400x300 window, X = 1920-0-400-10
            // = 1510 and Y = 1080-40-300-10 = 730.
            double taskbarWidthOnX = SystemParameters.PrimaryScreenWidth - SystemParameters.WorkArea.Width;
            double taskbarHeightOnY = SystemParameters.PrimaryScreenHeight - SystemParameters.WorkArea.Height;

            double windowBoundaryX = SystemParameters.PrimaryScreenWidth - taskbarWidthOnX - this.ActualWidth - 10d;
            double windowBoundaryY = SystemParameters.PrimaryScreenHeight - taskbarHeightOnY - this.ActualHeight - 10d;

            // After a user drag, the window is only pulled back if it now crosses the boundary.
            // Otherwise it snaps to the corner on every size change.
            if (_wasMovedByUser) {
                if (this.Left >= windowBoundaryX) this.Left = windowBoundaryX;
                if (this.Top >= windowBoundaryY) this.Top = windowBoundaryY;
            } else {
                this.Left = windowBoundaryX;
                this.Top = windowBoundaryY;
            }
        }


        private void MainWindow_StateChanged(object? sender, EventArgs e) {
            // Hiding removes the window from the taskbar, leaving the tray icon as the way back.
            if (WindowState == WindowState.Minimized) {
                Hide();
                _notifyIcon.Visible = true;
            }
            else {
                _notifyIcon.Visible = false;
            }
        }


        private void MainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // Subscribing to the new view model and unsubscribing from the old one means only the
            // current view model drives the window.
            if (e.NewValue is MainWindowViewModel nmvm) {
                nmvm.PropertyChanged += Mvm_PropertyChanged;
            }

            if (e.OldValue is MainWindowViewModel omvm) {
                omvm.PropertyChanged -= Mvm_PropertyChanged; 
            }
        }

        private void Mvm_PropertyChanged(object? sender, PropertyChangedEventArgs e) {
            if (sender is MainWindowViewModel mvm && e.PropertyName == "Content") {
                if (CanCloseWindow(mvm)) {
                    Dispatch(() => {
                        // The visibility check makes the style change happen only on a real
                        // transition.
                        if (!CloseWindowButton.IsVisible) {
                            CloseWindowButton.Visibility = Visibility.Visible;

                            // Enable the close option
                            IntPtr hwnd = new WindowInteropHelper(this).Handle;
                            int windowStyle = GetWindowLong(hwnd, GWL_STYLE);
                            // OR-ing WS_SYSMENU back in restores the caption's close box, and the
                            // AND-NOT at 184 removes it.
                            SetWindowLong(hwnd, GWL_STYLE, windowStyle | WS_SYSMENU);
                        }
                    });
                }
                else {
                    Dispatch(() => {
                        if (CloseWindowButton.IsVisible) {
                            CloseWindowButton.Visibility = Visibility.Collapsed;

                            // Disable the close option
                            IntPtr hwnd = new WindowInteropHelper(this).Handle;
                            int windowStyle = GetWindowLong(hwnd, GWL_STYLE);
                            SetWindowLong(hwnd, GWL_STYLE, windowStyle & ~WS_SYSMENU);
                        }
                    });
                }

                // These pages need the user's input or report the outcome, so a minimized window
                // is brought back from the tray.
                if ((mvm.Content is ProcessConflictsPageViewModel) || (mvm.Content is SuccessPageViewModel) || (mvm.Content is FailurePageViewModel)) {
                    Dispatch(() => {
                        if (WindowState == WindowState.Minimized) {
                            Show();
                            WindowState = WindowState.Normal;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// PropertyChanged may be raised off the UI thread. In that case the work is queued
        /// asynchronously on the dispatcher; on the UI thread it runs inline.
        /// </summary>
        private void Dispatch(Action action) {
            if (Dispatcher.CheckAccess()) {
                action();
            }
            else {
                Dispatcher.BeginInvoke(new Action(action));
            }
        }


        /// <summary>
        /// The commands are always enabled, because closing is guarded separately by the Closing
        /// handler.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e) {
            Close();
        }

        private void CommandBinding_Executed_Minimize(object sender, ExecutedRoutedEventArgs e) {
            WindowState = WindowState.Minimized;
        }


        /// <summary>
        /// Closing is blocked while an update is in progress or while conflicting processes still
        /// need resolving.
        /// </summary>
        private bool CanCloseWindow(MainWindowViewModel viewModel) {
            return (viewModel.Content is not UpdateProgressPageViewModel) && (viewModel.Content is not ProcessConflictsPageViewModel);
        }


        /// <summary>
        /// Like the close command, this still goes through the Closing check.
        /// </summary>
        private void CloseOnClick(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
