using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace SelraTix.Behaviors
{
	/// <summary>
	/// This behavior disable mouse wheel event for a control.
	/// It blocks the event and raises a new bubbling mouse scroll event.
	/// This way parent controls handle mouse wheel.
	/// </summary>
	public sealed class IgnoreMouseWheelBehavior: Behavior<UIElement>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
			base.OnDetaching();
		}

		/// <summary>
		/// The original event is marked handled so the control itself does not scroll, then a
		/// bubbling MouseWheel event with the same delta is raised from here so ancestors can
		/// scroll instead.
		/// </summary>
		private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			e.Handled = true;

			var argsEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
			{
				RoutedEvent = UIElement.MouseWheelEvent
			};

			AssociatedObject.RaiseEvent(argsEvent);
		}
	}
}
