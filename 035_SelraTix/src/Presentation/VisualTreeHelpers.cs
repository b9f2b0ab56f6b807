using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace SelraTix.Presentation
{
	public static class VisualTreeHelpers
	{
		/// <summary>
		///  Finds the first ancestor of type T in the visual tree.
		/// </summary>
		/// <typeparam name="T">The ancestor type you want to search for.</typeparam>
		/// <param name="current">The element to start the search from</param>
		/// <returns>The ancestor of type T otherwise null</returns>
		public static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
		{
			// Walk the tree.
			current = VisualTreeHelper.GetParent(current);

			while (current != null)
			{
				// Return first occurrence
				if (current is T)
				{
					return (T)current;
				}

				current = VisualTreeHelper.GetParent(current);
			}

			return null;
		}

		public static T FindVisualChild<T>(DependencyObject parent, Predicate<T> predicate = null) where T : DependencyObject
		{
			if (parent == null)
			{
				return null;
			}

			T bestMatch = null;
			int childCount = VisualTreeHelper.GetChildrenCount(parent);

			for (int i = 0; i < childCount; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);

				if (child is T t && (predicate == null || predicate(t)))
				{
					// Depth first: the first matching child wins, and non-matching children are
					// searched before their siblings.
					bestMatch = t;
				}
				else
				{
					bestMatch = FindVisualChild<T>(child, predicate);
				}

				if (bestMatch != null)
				{
					break;
				}
			}

			return bestMatch;
		}

		public static DataGridCell FindCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
		{
			DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);

			// try to get the cell but it may possibly be virtualized
			if (presenter == null)
			{
				// now try to bring into view and retrieve the cell
				rowContainer.ApplyTemplate();
				presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
			}

			if (presenter != null)
			{
				var cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
				if (cell == null)
				{
					// Scrolling the column into view makes the virtualized cell be created before
					// the second lookup.
					dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
					cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
				}

				return cell;
			}

			return null;
		}

		public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
		{
			if (depObj != null)
			{
				for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
				{
					DependencyObject child = VisualTreeHelper.GetChild(depObj, i);

					if (child != null && child is T)
					{
						// Yields each match and then its descendants, in depth-first order;
						// matches nested inside other matches are also returned.
						yield return (T)child;
					}

					foreach (T childOfChild in FindVisualChildren<T>(child))
					{
						yield return childOfChild;
					}
				}
			}
		}
	}
}
