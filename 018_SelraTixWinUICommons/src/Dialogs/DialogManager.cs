/*
 * Shows WinUI content dialogs and file or folder pickers over the window that the WindowProvider
 * returns. Open dialogs are kept in a stack so that only the top one is visible. Showing a new
 * dialog hides the current top with its close handlers detached. When the user closes the top, it
 * is popped and the one below is shown again. For content that is not an element, the registry
 * maps the content's runtime type to a view type; that view is created with the content as its
 * DataContext. The dialog's title, buttons, commands and size are then read from DialogHelper
 * attached properties on the view. Pickers capture the focused element first and give it keyboard
 * focus back afterwards.
 */
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.Windows.Storage.Pickers;
using Windows.Foundation;

namespace SelraTix.WinUI.Commons.Dialogs;

/// <summary>
/// The DynamicallyAccessedMembers annotation tells the trimmer to keep the public constructors of
/// the window type T.
/// </summary>
public class DialogManager<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] T>(
    WindowProvider<T> windowProvider,
    IDictionary<Type, TypeDescriptor> dialogRegistry)
    : IDialogManager
    where T : Window
{
    private readonly WindowProvider<T> _windowProvider = windowProvider;
    /// <summary>
    /// A snapshot of the registry, so later changes to the passed dictionary do not affect lookups.
    /// Keys are content types; each value's Type is the view created for that content.
    /// </summary>
    private readonly ImmutableDictionary<Type, TypeDescriptor> _dialogRegistry = dialogRegistry.ToImmutableDictionary();
    /// <summary>
    /// The top of the stack is the visible dialog, and the only one with HandleCanUserClose and
    /// HandleUserClosed attached. The dialogs below it are hidden until they become the top again.
    /// </summary>
    private readonly Stack<ContentDialog> _dialogChain = [];

    public Task<ContentDialogResult> ShowDialogAsync(string title, string message, string closeButtonLabel)
    {
        return ShowDialogAsync(title, message, null, null, closeButtonLabel);
    }

    public Task<ContentDialogResult> ShowDialogAsync(string title, string message, string primaryButtonText,
        string closeButtonText)
    {
        return ShowDialogAsync(title, message, primaryButtonText, null, closeButtonText);
    }

    public Task<ContentDialogResult> ShowDialogAsync(string title, string message, string? primaryButtonText,
        string? secondaryButtonText, string closeButtonText)
    {
        // DefaultButton is Primary even when primaryButtonText is null, as with the single-button
        // overload.
        var dialog = new ContentDialog
        {
            XamlRoot = _windowProvider.Provide().Content.XamlRoot,
            Title = title,
            Content = message,
            PrimaryButtonText = primaryButtonText,
            SecondaryButtonText = secondaryButtonText,
            CloseButtonText = closeButtonText,

            DefaultButton = ContentDialogButton.Primary
        };

        return ShowContentDialogAsync(dialog);
    }

    public Task<ContentDialogResult> ShowDeleteConfirmation()
    {
        // The primary button is "Ok", so confirming gives ContentDialogResult.Primary and
        // "Cancel", the close button, gives None.
        return ShowDialogAsync("Confirm deletion", "Are you sure you want to delete this item?", "Ok", "Cancel");
    }

    public Task ShowErrorAsync(string content)
    {
        return ShowErrorAsync("Oops!", content);
    }

    public Task ShowErrorAsync(string title, string content)
    {
        var dialog = new ContentDialog
        {
            XamlRoot = _windowProvider.Provide().Content.XamlRoot,
            Title = title,
            Content = content,
            CloseButtonText = "Ok",
        };

        return ShowContentDialogAsync(dialog);
    }

    public Task<ContentDialogResult> ShowDialogAsync(object content)
    {
        var dialog = CreateDialog(content);

        return ShowContentDialogAsync(dialog);
    }

    public async Task ShowProgressDialogAsync(IProgressDialog progressDialog)
    {
        var dialog = CreateDialog(progressDialog);

        // The count starts at zero, so WaitAsync below completes only after the Opened handler
        // releases it.
        var semaphore = new SemaphoreSlim(0);

        dialog.Opened += (o, e) => { semaphore.Release(); };

        // The show task is discarded because it finishes only when the dialog closes. Here the
        // dialog is closed in the finally block once the work is done.
        _ = ShowContentDialogAsync(dialog);

        // Run starts right after the show request, so the work may already be running before the
        // dialog has opened.
        var backgroundTask = progressDialog.Run();

        try
        {
            // Waiting for Opened first ensures that the Hide in the finally block does not run
            // before the dialog has opened.
            await semaphore.WaitAsync();

            await backgroundTask;
        }
        finally
        {
            // Handlers are detached before Hide so CanUserClose can't cancel this hide and
            // HandleUserClosed doesn't pop a second time. If this dialog is the top,
            // HandleDialogClosed pops it and reshows the dialog below it; otherwise it is only
            // removed from the chain.
            dialog.Closing -= HandleCanUserClose;
            dialog.Closed -= HandleUserClosed;

            dialog.Hide();
            if (_dialogChain.TryPeek(out var head) && head == dialog)
            {
                HandleDialogClosed();
            }
            else
            {
                RemoveFromChain(dialog);
            }
        }
    }

    public IAsyncOperation<PickFileResult> PickFile(params string[] filters)
    {
        // The picker is tied to the host window through its AppWindow Id.
        var picker = new FileOpenPicker(_windowProvider.Provide().AppWindow.Id);

        foreach (var filter in filters)
        {
            picker.FileTypeFilter.Add(filter);
        }

        // The method group is passed rather than invoked, so the focused element is captured
        // before the picker opens.
        return PickWithFocusRestoreAsync(picker.PickSingleFileAsync);
    }

    public IAsyncOperation<PickFolderResult> PickFolder(
        string? title = null,
        string? initialDirectory = null)
    {
        var picker = new FolderPicker(_windowProvider.Provide().AppWindow.Id)
        {
            Title = title,
            SuggestedStartFolder = initialDirectory
        };

        return PickWithFocusRestoreAsync(picker.PickSingleFolderAsync);
    }

    private static void SizeToFit(Window hostWindow, ContentDialog dialog)
    {
        // Plain string content carries no attached size values, so sizing is skipped for it.
        if (dialog.Content is not DependencyObject dependencyObject) return;

        // The cap is 90% of the XamlRoot size. For a 1000x800 root, the limits are 900 wide and
        // 720 high.
        var maxWidth = hostWindow.Content.XamlRoot.Size.Width * 0.9;
        var maxHeight = hostWindow.Content.XamlRoot.Size.Height * 0.9;

        var setWidth = DialogHelper.GetWidth(dependencyObject);
        var setHeight = DialogHelper.GetHeight(dependencyObject);

        SizeToFit(dialog, setWidth, maxWidth, "Width");
        SizeToFit(dialog, setHeight, maxHeight, "Height");
    }

    /// <summary>
    /// Sets the minimum and maximum for one axis. An unset (NaN) size gives 0 and the cap, so the
    /// dialog sizes to its content. A negative size fills the cap. A larger size is clamped to the
    /// cap. Any other size is used exactly. With a cap of 900: 1200 gives 900/900, -1 gives
    /// 900/900, and 500 gives 500/500.
    /// </summary>
    private static void SizeToFit(ContentDialog dialog, double setSize, double maxSize, string sizeName)
    {
        double min;
        double max;

        if (double.IsNaN(setSize))
        {
            min = 0;
            max = maxSize;
        }
        else if (setSize < 0)
        {
            min = maxSize;
            max = maxSize;
        }
        else if (setSize > maxSize)
        {
            min = maxSize;
            max = maxSize;
        }
        else
        {
            min = setSize;
            max = setSize;
        }

        // These keys override the template's theme resources, which take effect for a dialog that
        // has not yet been templated.
        dialog.Resources["ContentDialogMin" + sizeName] = min;
        dialog.Resources["ContentDialogMax" + sizeName] = max;

        // For an already templated dialog, such as during a resize, the template part is changed
        // directly. Before templating it is not found, so the method returns and the resources
        // above apply.
        var dialogBackground = VisualTreeHelpers.FindChild<Border>(dialog,
            border => border.Name == "BackgroundElement");

        if (dialogBackground == null) return;

        if (sizeName == "Width")
        {
            dialogBackground.MinWidth = min;
            dialogBackground.MaxWidth = max;
            // When a size was given, min and max are equal, so setting Width to max pins the
            // dialog to that size. For NaN it stays automatic.
            if (!double.IsNaN(setSize)) dialogBackground.Width = max;
        }
        else if (sizeName == "Height")
        {
            dialogBackground.MinHeight = min;
            dialogBackground.MaxHeight = max;
            if (!double.IsNaN(setSize)) dialogBackground.Height = max;
        }
    }

    private ContentDialog CreateDialog(object content)
    {
        FrameworkElement dialogContent;

        if (content is FrameworkElement e)
        {
            dialogContent = e;
        }
        else
        {
            // The lookup matches the exact runtime type only; an unregistered type throws
            // KeyNotFoundException. The view type needs a parameterless constructor for
            // Activator.CreateInstance.
            var type = _dialogRegistry[content.GetType()].Type;
            dialogContent = (FrameworkElement)Activator.CreateInstance(type);

            dialogContent.DataContext = content;
        }

        var window = _windowProvider.Provide();

        var dialog = new ContentDialog
        {
            XamlRoot = window.Content.XamlRoot,
            Content = dialogContent,
            DefaultButton = ContentDialogButton.Primary
        };

        // The title, buttons and commands are read when the dialog loads, so the values set on the
        // view by then are used.
        dialog.Loaded += (_, _) =>
        {
            dialog.Title = DialogHelper.GetTitle(dialogContent);
            dialog.PrimaryButtonText = DialogHelper.GetPrimaryButtonText(dialogContent);
            dialog.PrimaryButtonCommand = DialogHelper.GetPrimaryButtonCommand(dialogContent);
            dialog.CloseButtonText = DialogHelper.GetCloseButtonText(dialogContent);
            dialog.CloseButtonCommand = DialogHelper.GetCloseButtonCommand(dialogContent);

            if (dialog.PrimaryButtonCommand != null)
            {
                EvaluatePrimaryButtonEnabled(dialog);

                // This subscription is removed again in HandleDialogClosed or RemoveFromChain when
                // the dialog leaves the chain.
                dialog.PrimaryButtonCommand.CanExecuteChanged += PrimaryButtonCommand_CanExecuteChanged;
            }

            dialog.Focus(FocusState.Programmatic);
        };

        // The click arms a one-shot Closing check that can keep the dialog open after the primary
        // action.
        dialog.PrimaryButtonClick += ContentDialog_PrimaryButtonClick;

        SizeToFit(window, dialog);

        return dialog;
    }

    private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // HandleDoNotCloseOnPrimaryButtonClick removes itself, so only the close that follows this
        // click is checked.
        sender.Closing += HandleDoNotCloseOnPrimaryButtonClick;
    }

    private void PrimaryButtonCommand_CanExecuteChanged(object? sender, EventArgs e)
    {
        // One command may back several dialogs, so each dialog in the chain that uses it is
        // updated, including hidden ones.
        foreach (var dialog in _dialogChain)
        {
            if (dialog.PrimaryButtonCommand == sender)
            {
                EvaluatePrimaryButtonEnabled(dialog);
            }
        }
    }

    private static void EvaluatePrimaryButtonEnabled(ContentDialog dialog)
    {
        dialog.IsPrimaryButtonEnabled = dialog.PrimaryButtonCommand.CanExecute(null);

        // Clearing the default button while the primary button is disabled stops Enter from
        // pointing at a button that cannot run.
        dialog.DefaultButton = dialog.IsPrimaryButtonEnabled ? ContentDialogButton.Primary : ContentDialogButton.None;
    }

    private async Task<ContentDialogResult> ShowContentDialogAsync(ContentDialog dialog)
    {
        // Handlers are detached before Hide, so hiding the old top does not run HandleUserClosed.
        // That handler would otherwise pop the new dialog and reshow the old one.
        if (_dialogChain.TryPeek(out var currentHead))
        {
            currentHead.Closing -= HandleCanUserClose;
            currentHead.Closed -= HandleUserClosed;
            currentHead.Hide();
        }

        dialog.Closing += HandleCanUserClose;
        dialog.Closed += HandleUserClosed;

        // The dialog is pushed before ShowAsync, so the chain already holds it when the Opened and
        // Closing events fire.
        _dialogChain.Push(dialog);

        var hostWindow = _windowProvider.Provide();

        // Removing the handler before adding it keeps exactly one subscription, however many
        // dialogs are shown.
        hostWindow.SizeChanged -= HostWindow_SizeChanged;
        hostWindow.SizeChanged += HostWindow_SizeChanged;

        hostWindow.Closed -= HostWindow_Closed;
        hostWindow.Closed += HostWindow_Closed;

        return await dialog.ShowAsync();
    }

    private void HostWindow_SizeChanged(object? sender, WindowSizeChangedEventArgs args)
    {
        if (sender is Window { } hostWindow)
        {
            // Only the top dialog is visible, so only it is refitted.
            if (_dialogChain.TryPeek(out var dialog))
            {
                SizeToFit(hostWindow, dialog);
            }
        }
    }

    private void HostWindow_Closed(object? sender, WindowEventArgs args)
    {
        // This hides every dialog in the chain, including those waiting below the top.
        foreach (var dialog in _dialogChain)
        {
            dialog.Hide();
        }
    }

    /// <summary>
    /// This handler is attached only to the current top, so a user close always concerns the dialog
    /// at the top of the stack.
    /// </summary>
    private void HandleUserClosed(ContentDialog sender, ContentDialogClosedEventArgs args)
    {
        HandleDialogClosed();
    }

    private void RemoveFromChain(ContentDialog dialog)
    {
        // Stack enumeration runs from top to bottom, so Reverse restores bottom-first order for
        // pushing back. With C, B, A from the top and B removed, A and then C are pushed, and C
        // stays on top.
        var remaining = _dialogChain.Where(d => d != dialog).Reverse().ToList();
        _dialogChain.Clear();
        foreach (var d in remaining)
        {
            _dialogChain.Push(d);
        }

        dialog.PrimaryButtonClick -= ContentDialog_PrimaryButtonClick;
        dialog.PrimaryButtonCommand?.
            CanExecuteChanged -= PrimaryButtonCommand_CanExecuteChanged;
    }

    private void HandleDialogClosed()
    {
        // Popping removes the closed top and detaches every handler it received in CreateDialog
        // and ShowContentDialogAsync.
        if (_dialogChain.TryPop(out var closedDialog))
        {
            closedDialog.Closing -= HandleCanUserClose;
            closedDialog.Closed -= HandleUserClosed;
            closedDialog.PrimaryButtonClick -= ContentDialog_PrimaryButtonClick;
            closedDialog.PrimaryButtonCommand?.
                CanExecuteChanged -= PrimaryButtonCommand_CanExecuteChanged;
        }

        if (_dialogChain.TryPeek(out var dialog))
        {
            dialog.Closing += HandleCanUserClose;
            dialog.Closed += HandleUserClosed;

            // The new top gets the close handlers back and is shown again. Its result task is
            // discarded.
            _ = dialog.ShowAsync();
        }
    }

    private void HandleDoNotCloseOnPrimaryButtonClick(ContentDialog sender, ContentDialogClosingEventArgs args)
    {
        sender.Closing -= HandleDoNotCloseOnPrimaryButtonClick;

        // Cancel keeps the dialog open after a primary click when the view sets
        // DoNotCloseOnPrimaryButtonClick.
        args.Cancel = DialogHelper.GetDoNotCloseOnPrimaryButtonClick(sender.Content as DependencyObject);
    }

    private void HandleCanUserClose(ContentDialog sender, ContentDialogClosingEventArgs args)
    {
        // Content that is not a DependencyObject, such as a message string, can always be closed.
        if (sender.Content is DependencyObject dependencyObject)
        {
            args.Cancel = !DialogHelper.GetCanUserClose(dependencyObject);
        }
    }

    private IAsyncOperation<TResult> PickWithFocusRestoreAsync<TResult>(Func<IAsyncOperation<TResult>> pickOperationFactory)
    {
        // Wraps the Task as a WinRT IAsyncOperation for the public picker methods.
        return PickWithFocusRestoreTaskAsync(pickOperationFactory).AsAsyncOperation();
    }

    private async Task<TResult> PickWithFocusRestoreTaskAsync<TResult>(Func<IAsyncOperation<TResult>> pickOperationFactory)
    {
        var window = _windowProvider.Provide();

        // The focused element is captured before the picker takes focus away from the window.
        var focusedElement = FocusManager.GetFocusedElement(window.Content.XamlRoot);

        try
        {
            return await pickOperationFactory();
        }
        finally
        {
            // This runs on success, cancellation and exception alike. Focus is queued on the
            // dispatcher, and whether TryEnqueue succeeded is not checked.
            if (focusedElement is UIElement element)
            {
                _ = window.Content.DispatcherQueue.TryEnqueue(
                    new DispatcherQueueHandler(() => element.Focus(FocusState.Keyboard)));
            }
        }
    }
}
