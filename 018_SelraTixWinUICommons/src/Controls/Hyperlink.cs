/*
 * Turns a TextBox into a clickable link. A single tap runs Command with Url as its parameter,
 * while a double tap or a text selection leaves normal TextBox behaviour alone. Single taps wait
 * 300 ms on a shared cancellation source so that a following tap or double tap can cancel them.
 * Hovering shows a hand cursor.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Xaml;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SelraTix.WinUI.Commons.Controls;

public class Hyperlink : Microsoft.UI.Xaml.Controls.TextBox
{
    /// <summary>
    /// Belongs to the single tap still waiting out its delay. Each new tap and each double tap
    /// cancels it, so only the most recent tap can reach the command.
    /// </summary>
    private CancellationTokenSource _singleTapCts;

    public static readonly DependencyProperty UrlProperty = DependencyProperty.RegisterAttached("Url", typeof(object), typeof(Hyperlink), null);
    public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(Hyperlink), null);

    public Hyperlink() : base()
    {
        // Passing true subscribes even to events the TextBox base has already marked as handled.
        this.AddHandler(UIElement.TappedEvent, new Microsoft.UI.Xaml.Input.TappedEventHandler(Hyperlink_Tapped), true);
        this.AddHandler(UIElement.DoubleTappedEvent, new Microsoft.UI.Xaml.Input.DoubleTappedEventHandler(Hyperlink_DoubleTapped), true);
        this.AddHandler(UIElement.PointerEnteredEvent, new Microsoft.UI.Xaml.Input.PointerEventHandler(Hyperlink_PointerEntered), true);
    }

    public object Url
    {
        get => GetValue(UrlProperty);
        set => SetValue(UrlProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    private async void Hyperlink_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        // Cancel any previous pending single-tap
        _singleTapCts?.Cancel();
        _singleTapCts = new CancellationTokenSource();

        // The token is captured before awaiting, so a later tap that replaces the field still
        // cancels this delay through the old source.
        var token = _singleTapCts.Token;

        try
        {
            // 🔹 Wait double-click timeout (standard)
            await Task.Delay(300, token);

            // If user selected text, do NOT execute command
            if (string.IsNullOrEmpty(((Microsoft.UI.Xaml.Controls.TextBox)sender).SelectedText))
            {
                // A null Command, or one whose CanExecute rejects Url, makes the tap do nothing.
                if (Command is ICommand cmd && cmd.CanExecute(Url))
                {
                    cmd.Execute(Url);
                }
            }
        }
        catch (TaskCanceledException)
        {
            // Double-click happened → cancel single-tap
        }
    }

    private void Hyperlink_DoubleTapped(object sender, Microsoft.UI.Xaml.Input.DoubleTappedRoutedEventArgs e)
    {
        // Cancel single-tap behavior
        _singleTapCts?.Cancel();

        // IMPORTANT:
        // Do NOT mark e.Handled = true
        // Let TextBox handle word selection
    }


    private void Hyperlink_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        var handCursor = Microsoft.UI.Input.InputSystemCursor.Create(Microsoft.UI.Input.InputSystemCursorShape.Hand);

        var children = VisualTreeHelpers.FindChildren<Microsoft.UI.Xaml.UIElement>(this);
        foreach (var child in children)
        {
            // ProtectedCursor is not public, so reflection is used to give each descendant found
            // under this control the same hand cursor.
            var propertyInfo = child.GetType().GetProperty("ProtectedCursor", BindingFlags.Instance | BindingFlags.NonPublic);
            propertyInfo.SetValue(child, handCursor);
        }

        this.ProtectedCursor = handCursor;
    }
}
