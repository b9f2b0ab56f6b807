/*
 * Fills a TextBlock with Run elements that show a TableSearchMatch, with each match in bold and
 * the text around the matches in normal weight.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SelraTix.Models;

namespace SelraTix.AttachedProperties
{
	public sealed class SearchResult2FormattedText : FrameworkElement
	{
		public static readonly DependencyProperty TableSearchMatchProperty =
			DependencyProperty.RegisterAttached("TableSearchMatch", typeof(TableSearchMatch), typeof(SearchResult2FormattedText), new FrameworkPropertyMetadata(null, PropertyChanged));
		public static TableSearchMatch GetTableSearchMatch(DependencyObject obj)
		{
			return (TableSearchMatch)obj.GetValue(TableSearchMatchProperty);
		}
		public static void SetTableSearchMatch(DependencyObject obj, object value)
		{
			obj.SetValue(TableSearchMatchProperty, value);
		}

		private static void PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			TextBlock textBlock = (TextBlock)obj;
			// Clearing first means a null match leaves the block empty instead of showing stale
			// runs.
			textBlock.Inlines.Clear();
			if (GetTableSearchMatch(obj) == null)
				return;
			var text = GetTableSearchMatch(obj).TextContainigMatch;
			int currentIndex = 0;
			// Runs are emitted in match order, with the gap before each match as plain text. For
			// example, text "abcabc" with "bc" matched at 1 and 4 gives "a", bold "bc", "a", bold
			// "bc", and currentIndex ends at 6.
			foreach (var match in GetTableSearchMatch(obj).Matches)
			{
				int index = match.Index;

				if (index > currentIndex)
				{
					Run inactiveText = new Run();
					inactiveText.Text = text.Substring(currentIndex, index - currentIndex);
					textBlock.Inlines.Add(inactiveText);
				}

				Run matchedText = new Run();
				matchedText.Text = match.Value;
				matchedText.FontWeight = FontWeights.Bold;
				textBlock.Inlines.Add(matchedText);

				currentIndex = match.Index + match.Value.Length;
			}

			// Adds any text after the last match, or the whole text when there are no matches.
			if (currentIndex < text.Length)
			{
				Run inactiveText = new Run();
				inactiveText.Text = text.Substring(currentIndex, text.Length - currentIndex);
				textBlock.Inlines.Add(inactiveText);
			}
		}
	}
}
