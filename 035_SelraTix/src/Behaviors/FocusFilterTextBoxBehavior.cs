/*
 * Moves keyboard focus to a visible descendant TextBox named "FilterTextBox" when Ctrl+Shift+F is
 * pressed inside the attached element. PreviewKeyDown tunnels, so the key is seen before the
 * focused child handles it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using SelraTix.WPF.Commons;

namespace SelraTix.Behaviors
{
	public sealed class FocusFilterTextBoxBehavior: Behavior<FrameworkElement>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
			base.OnDetaching();
		}

		private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Both modifiers must be on the same side, left with left or right with right. The
			// event is not marked handled, so F still reaches the focused control.
			if (e.Key == Key.F &&
				(
					(Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl))
					|| (Keyboard.IsKeyDown(Key.RightShift) && Keyboard.IsKeyDown(Key.RightCtrl))
				)
			)
			{
				FrameworkElement senderObject = (FrameworkElement) sender;
				TextBox? filterTextbox = senderObject.FindVisualChild<TextBox>(tb => "FilterTextBox".Equals(tb.Name));

				if (filterTextbox != null && filterTextbox.IsVisible)
				{
					filterTextbox.Focus();
				}
			}
		}
	}
}
