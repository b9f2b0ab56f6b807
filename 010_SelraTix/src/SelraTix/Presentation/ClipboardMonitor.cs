/*
 * Watches the clipboard by putting a WPF window into the Windows clipboard viewer chain. Start
 * hooks the window's message procedure and registers it with SetClipboardViewer, keeping the
 * handle of the next viewer. WinProc raises OnClipboardChange on each WM_DRAWCLIPBOARD and passes
 * the message on, and on WM_CHANGECBCHAIN it repairs or forwards the chain link. Stop must come
 * after Start, since it uses hWndSource without a check.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace SelraTix.Presentation {
    public class ClipboardMonitor {
        public delegate void OnClipboardChangeEventHandler();

        /// <summary>
        /// Next window in the chain. Every draw message is forwarded to it, and it is zero after
        /// Stop.
        /// </summary>
        IntPtr hWndNextViewer;
        HwndSource hWndSource;

        public event OnClipboardChangeEventHandler OnClipboardChange;

        internal const int WM_DRAWCLIPBOARD = 0x308;
        internal const int WM_CHANGECBCHAIN = 0x030D;

        /// <summary>
        /// Starts this clipboard Monitor
        /// </summary>
        /// <param name="viewer">
        /// Pass the Window of your application
        /// This is from where WM_DRAWCLIPBOARD message will be handled
        /// </param>
        public void Start(Window viewer) {
            // Starting twice without calling Stop throws.
            if (hWndSource != null) {
                throw new InvalidOperationException("Clipboard Monitor already started");
            }

            // The window needs its native handle already, for example after it has been shown.
            WindowInteropHelper _windowInteropHelper = new WindowInteropHelper(viewer);
            hWndSource = HwndSource.FromHwnd(_windowInteropHelper.Handle);
            hWndSource.AddHook(WinProc);
            // The hook is in place before registering, so the WM_DRAWCLIPBOARD that Windows sends
            // to a new viewer is already handled.
            hWndNextViewer = SetClipboardViewer(hWndSource.Handle);
        }

        /// <summary>
        /// Stops this Monitor
        /// </summary>
        public void Stop() {
            // Subscribers are dropped first so that no event is raised while leaving the chain.
            OnClipboardChange = null;

            // Removes this window from the chain and names its successor.
            ChangeClipboardChain(hWndSource.Handle, hWndNextViewer);
            hWndNextViewer = IntPtr.Zero;
            hWndSource.RemoveHook(WinProc);
            hWndSource = null;
        }

        IntPtr WinProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            switch (msg) {
                case (WM_DRAWCLIPBOARD): {
                        OnClipboardChange?.Invoke();

                        SendMessage(hWndNextViewer, msg, wParam, lParam);
                        break;
                    }

                case (WM_CHANGECBCHAIN): {

                        // wParam is the window leaving the chain and lParam is its successor. If
                        // the window leaving is our next viewer, we link to its successor instead
                        // of forwarding.
                        if (wParam == hWndNextViewer) {
                            // clipboard viewer chain changed, need to fix it.
                            hWndNextViewer = lParam;
                        }
                        else if (hWndNextViewer != IntPtr.Zero) {
                            // pass the message to the next viewer.
                            SendMessage(hWndNextViewer, msg, wParam, lParam);
                        }
                        break;
                    }
            }
            // handled is never set, so WPF's own processing still sees these messages.
            return IntPtr.Zero;
        }

        #region :: Win32 API ::

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        #endregion
    }
}
