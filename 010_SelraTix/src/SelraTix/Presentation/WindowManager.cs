namespace SelraTix.Presentation
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using Microsoft.Win32;

    /// <summary>
    /// Finds the application's windows, opens a window for a view model and shows the MahApps dialogs
    /// and the file dialogs.
    /// CreateWindow makes the window the view model drives: the view model's requests show, show
    /// modally, hide, close and activate it, and the window reports activation and closing back.
    /// </summary>
    public static class WindowManager
    {
        public static Window GetMainWindow()
        {
            return Application.Current?.MainWindow;
        }

        /// <summary>
        /// The active window of the application, or the main window when none is active.
        /// </summary>
        public static Window GetActiveWindow()
        {
            return GetWindows().FirstOrDefault(window => window.IsActive) ?? GetMainWindow();
        }

        public static IEnumerable<Window> GetWindows()
        {
            return Application.Current?.Windows.OfType<Window>().ToList() ?? new List<Window>();
        }

        public static IEnumerable<Window> GetVisibleWindows()
        {
            return GetWindows().Where(window => window.IsVisible).ToList();
        }

        public static T GetWindow<T>() where T : Window
        {
            return GetWindows().OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// A modal or owned window gets the active window as owner; a window is in the task bar when
        /// asked or when it has no owner. Its Title follows the view model's WindowTitle, keeping the
        /// title from the XAML while that is null.
        /// </summary>
        public static T CreateWindow<T>(IWindowViewModel viewModel, bool isModal = false, bool isOwned = false, bool ShowInTaskBar = false)
            where T : Window, new()
        {
            var window = new T();
            window.DataContext = viewModel;
            window.SetBinding(Window.TitleProperty, new Binding(nameof(IWindowViewModel.WindowTitle)) { Source = viewModel, TargetNullValue = window.Title });

            if (isModal || isOwned)
            {
                var owner = GetActiveWindow();
                if (owner != null && owner != window && owner.IsLoaded)
                {
                    window.Owner = owner;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }

            window.ShowInTaskbar = ShowInTaskBar || window.Owner == null;

            void Show(object sender, System.EventArgs e) => window.Show();
            void ShowModal(object sender, System.EventArgs e) => window.ShowDialog();
            void Hide(object sender, System.EventArgs e) => window.Hide();
            void Close(object sender, System.EventArgs e) => window.Close();
            void Activate(object sender, System.EventArgs e) => window.Activate();

            viewModel.ShowWindowRequest += Show;
            viewModel.ShowModalWindowRequest += ShowModal;
            viewModel.HideEventRequest += Hide;
            viewModel.CloseWindowRequest += Close;
            viewModel.ActivateWindowRequest += Activate;

            window.Activated += (sender, e) => viewModel.OnWindowActivated();
            window.Closing += (sender, e) => viewModel.OnWindowClosing();
            window.Closed += (sender, e) =>
            {
                viewModel.ShowWindowRequest -= Show;
                viewModel.ShowModalWindowRequest -= ShowModal;
                viewModel.HideEventRequest -= Hide;
                viewModel.CloseWindowRequest -= Close;
                viewModel.ActivateWindowRequest -= Activate;
                viewModel.OnWindowClosed();
            };

            return window;
        }

        public static Task<MessageDialogResult> ShowMessageAsync(string message)
        {
            return ShowMessageAsync(string.Empty, message);
        }

        public static Task<MessageDialogResult> ShowMessageAsync(string message, MessageDialogStyle style, MetroDialogSettings settings = null)
        {
            return ShowMessageAsync(string.Empty, message, style, settings);
        }

        /// <summary>
        /// Shown on the active MetroWindow, else on the main window.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var window = GetActiveWindow() as MetroWindow ?? GetMainWindow() as MetroWindow;
            return window.ShowMessageAsync(title, message, style, settings);
        }

        public static Task<ProgressDialogController> ShowProgressAsync(MetroWindow window, string title, string message,
            bool isCancelable = false, MetroDialogSettings settings = null)
        {
            return window.ShowProgressAsync(title, message, isCancelable, settings);
        }

        /// <summary>
        /// The chosen file, or null when cancelled.
        /// </summary>
        public static string OpenFileDialog(string defaultExt, string filter, string initialDirectory = null)
        {
            var dialog = new OpenFileDialog { DefaultExt = defaultExt, Filter = filter, InitialDirectory = initialDirectory };
            return dialog.ShowDialog(GetActiveWindow()) == true ? dialog.FileName : null;
        }

        /// <summary>
        /// The chosen files, or null when cancelled.
        /// </summary>
        public static ICollection<string> OpenFileDialog(string defaultExt, string filter, bool multiselect, string initialDirectory = null)
        {
            var dialog = new OpenFileDialog { DefaultExt = defaultExt, Filter = filter, Multiselect = multiselect, InitialDirectory = initialDirectory };
            return dialog.ShowDialog(GetActiveWindow()) == true ? dialog.FileNames.ToList() : null;
        }

        /// <summary>
        /// The chosen path, or null when cancelled.
        /// </summary>
        public static string SaveFileDialog(string defaultExt, string filter)
        {
            var dialog = new SaveFileDialog { DefaultExt = defaultExt, Filter = filter };
            return dialog.ShowDialog(GetActiveWindow()) == true ? dialog.FileName : null;
        }
    }
}
