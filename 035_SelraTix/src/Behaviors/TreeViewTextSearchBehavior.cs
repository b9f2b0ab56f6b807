/*
 * Accumulates typed characters on a TreeView into a search string and passes it to a bound command
 * after each keystroke. A 300 ms timer, restarted on every input, clears the string once typing
 * pauses. Typing "ab" quickly searches "a" and then "ab". After a pause, the next key starts a new
 * search.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace SelraTix.Behaviors
{
	public class TreeViewTextSearchBehavior: Behavior<TreeView>
	{
		public static readonly DependencyProperty TextSearchCommandProperty =
			DependencyProperty.Register("TextSearchCommand", typeof(ICommand), typeof(TreeViewTextSearchBehavior), null);

		/// <summary>
		/// This is a System.Timers.Timer, so Elapsed runs on a thread-pool thread rather than the
		/// UI thread.
		/// </summary>
		private Timer enterKeyTimer = new(300);
		private string textToSearch = string.Empty;

		public TreeViewTextSearchBehavior()
		{
			enterKeyTimer.Elapsed += (o, e) => OnTimerElapsed();
		}

		public ICommand TextSearchCommand
		{
			get { return (ICommand) GetValue(TextSearchCommandProperty); }
			set { SetValue(TextSearchCommandProperty, value); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.PreviewTextInput += OnKeyUp;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			AssociatedObject.PreviewTextInput -= OnKeyUp;
		}

		private void OnKeyUp(object sender, TextCompositionEventArgs e)
		{
			lock (textToSearch)
			{
				// Stopping then starting restarts the full 300 ms countdown from this keystroke.
				enterKeyTimer.Stop();
				enterKeyTimer.Start();

				textToSearch += e.Text;

				// A missing command counts as not executable. CanExecute receives the accumulated
				// text, not just the latest character.
				if (TextSearchCommand?.CanExecute(textToSearch) ?? false)
				{
					TextSearchCommand.Execute(textToSearch);
				}
			}
		}

		/// <summary>
		/// Resets the search text once typing has paused
		/// </summary>
		private void OnTimerElapsed()
		{
			lock (textToSearch)
			{
				textToSearch = string.Empty;
			}
		}
	}
}
