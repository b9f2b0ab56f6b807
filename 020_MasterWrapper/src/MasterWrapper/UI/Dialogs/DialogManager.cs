/*
 * Shows modal dialogs and file or folder pickers on the app's main window. For a view-model
 * dialog, a page type is looked up in application resources by the content's full type name, and a
 * fresh instance of that page is bound to the content. DialogHelper then reads the title, button
 * texts and commands from that page. Plain message and error dialogs are built directly from
 * strings. The pickers are tied to the main window's handle before they are shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using MasterWrapper.UI.Dialogs.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinRT.Interop;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace MasterWrapper.UI.Dialogs
{
    internal class DialogManager : IDialogManager
    {
        public async Task<ContentDialogResult> ShowDialogAsync(object content)
        {
            // Get the matching dialog from the resources
            var name = $"Dialogs:{content.GetType().FullName}";
            // The resource is used only for its runtime type, and a new page is created from it,
            // so every call gets its own page instance.
            var dialog = (Page?)Activator.CreateInstance(((Page?)Application.Current.Resources[name])!.GetType());
            dialog!.DataContext = content;

            var dialogWrapper = new ContentDialog
            {
                XamlRoot = App.Window.Content.XamlRoot,
                Title = DialogHelper.GetTitle(dialog),
                Content = dialog,
                PrimaryButtonText = DialogHelper.GetPrimaryButtonText(dialog),
                PrimaryButtonCommand = DialogHelper.GetPrimaryButtonCommand(dialog),
                CloseButtonText = DialogHelper.GetCloseButtonText(dialog),
                CloseButtonCommand = DialogHelper.GetCloseButtonCommand(dialog),
                DefaultButton = ContentDialogButton.Primary,
            };
            // This overrides the theme's maximum dialog width for this dialog only, so wider pages
            // are not clipped.
            dialogWrapper.Resources["ContentDialogMaxWidth"] = 900;
            
            // Update the primary button state depending on the command "can execute"
            if (dialogWrapper.PrimaryButtonCommand is { } command)
            {
                // The button starts in the command's current state, and the handler below keeps it
                // in step whenever the command signals a change.
                dialogWrapper.IsPrimaryButtonEnabled = command.CanExecute(null);
                command.CanExecuteChanged += (_, _) => dialogWrapper.IsPrimaryButtonEnabled =  command.CanExecute(null);
            }

            // The result is Primary, Secondary or None, depending on which button closed the
            // dialog.
            return await dialogWrapper.ShowAsync();
        }
        
        /// <summary>
        /// Passing null secondary text leaves the dialog with only the primary and close buttons.
        /// </summary>
        public async Task<ContentDialogResult> ShowDialogAsync(string title, string message, string primaryButtonText, string closeButtonText)
            => await ShowDialogAsync(title, message, primaryButtonText, null, closeButtonText);
        
        public async Task<ContentDialogResult> ShowDialogAsync(string title, string message, string primaryButtonText, string secondaryButtonText, string closeButtonText)
        {
            var dialog = new ContentDialog
            {
                XamlRoot = App.Window.Content.XamlRoot,
                Title = title,
                Content = message,
                PrimaryButtonText = primaryButtonText,
                SecondaryButtonText = secondaryButtonText,
                CloseButtonText = closeButtonText,
                DefaultButton = ContentDialogButton.Primary,
            };
            return await dialog.ShowAsync();
        }
        
        public async Task ShowErrorAsync(string content)
            => await ShowErrorAsync("Oops!", content);

        public async Task ShowErrorAsync(string title, string content)
        {
            var dialog = new ContentDialog
            {
                XamlRoot = App.Window.Content.XamlRoot,
                Title = title,
                Content = content,
                CloseButtonText = "Ok",
            };
            // The result is not used because the dialog has only a close button.
            await dialog.ShowAsync();
        }

        public async Task<StorageFile?> PickFile(params string[] filters)
        {
            var picker = new FileOpenPicker();
            // Filters are added exactly as given, so callers pass forms such as ".png" or "*".
            foreach (var filter in filters)
                picker.FileTypeFilter.Add(filter);
            var hWnd = WindowNative.GetWindowHandle(App.Window);
            // The picker must be tied to the window handle before any Pick call.
            InitializeWithWindow.Initialize(picker, hWnd);
            // This returns null when the user cancels.
            var file = await picker.PickSingleFileAsync();
            return file;
        }
        
        public async Task<StorageFolder?> PickFolder()
        {
            var picker = new FolderPicker();
            // The "*" filter is added so the folder picker has at least one filter.
            picker.FileTypeFilter.Add("*");
            var hWnd = WindowNative.GetWindowHandle(App.Window);
            InitializeWithWindow.Initialize(picker, hWnd);
            var folder = await picker.PickSingleFolderAsync();
            return folder;
        }
        
        public async Task<IReadOnlyList<StorageFile>> PickFiles(params string[] filters)
        {
            var picker = new FileOpenPicker();
            foreach (var filter in filters)
                picker.FileTypeFilter.Add(filter);
            var hWnd = WindowNative.GetWindowHandle(App.Window);
            InitializeWithWindow.Initialize(picker, hWnd);
            // If the user cancels, the returned list is empty rather than null.
            var files = await picker.PickMultipleFilesAsync();
            return files;
        }
    }
}
