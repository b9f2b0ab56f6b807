// Stand-in for MahApps.Metro's DialogManager (the package is not served here). ShowMessageAsync shows the
// message in a plain modal WPF window over the given window, with one button per answer of the style and the
// settings' button texts, and returns the button the user clicks; closing the window without a button answers
// Canceled (Affirmative when that is the style's only answer). ShowProgressAsync returns an open controller for
// an invisible dialog.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public static class DialogManager
    {
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            settings ??= new MetroDialogSettings();
            var result = style == MessageDialogStyle.Affirmative ? MessageDialogResult.Affirmative : MessageDialogResult.Canceled;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var dialog = new Window
            {
                Title = title,
                Owner = window,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Content = new StackPanel
                {
                    Margin = new Thickness(16),
                    Children =
                    {
                        new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 480, Margin = new Thickness(0, 0, 0, 16) },
                        buttons
                    }
                }
            };

            void AddButton(string text, MessageDialogResult buttonResult)
            {
                var button = new Button { Content = text, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), Padding = new Thickness(8, 2, 8, 2) };
                button.Click += (sender, args) =>
                {
                    result = buttonResult;
                    dialog.Close();
                };
                buttons.Children.Add(button);
            }

            // The auxiliary buttons read "Cancel" unless the settings name them, as in MahApps.Metro.
            AddButton(settings.AffirmativeButtonText, MessageDialogResult.Affirmative);
            if (style != MessageDialogStyle.Affirmative)
            {
                AddButton(settings.NegativeButtonText, MessageDialogResult.Negative);
            }

            if (style == MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary || style == MessageDialogStyle.AffirmativeAndNegativeAndDoubleAuxiliary)
            {
                AddButton(settings.FirstAuxiliaryButtonText ?? "Cancel", MessageDialogResult.FirstAuxiliary);
            }

            if (style == MessageDialogStyle.AffirmativeAndNegativeAndDoubleAuxiliary)
            {
                AddButton("Cancel", MessageDialogResult.SecondAuxiliary);
            }

            dialog.ShowDialog();
            return Task.FromResult(result);
        }

        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message,
            bool isCancelable = false, MetroDialogSettings settings = null)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            return Task.FromResult(new ProgressDialogController(message));
        }
    }
}
