/*
 * Publishes a DataGrid's current selection as a bindable IEnumerable. On each SelectionChanged it
 * snapshots the grid's SelectedItems into a new array and assigns that array.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace SelraTix.Behaviors
{
	public class DataGridSelectedItemsBehavior: Behavior<DataGrid>
	{
		/// <summary>
		/// Values set from the bound source are stored but never applied to the grid's selection.
		/// </summary>
		public static readonly DependencyProperty SelectedItemsProperty =
			DependencyProperty.Register("SelectedItems", typeof(IEnumerable),
				typeof(DataGridSelectedItemsBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public IEnumerable SelectedItems
		{
			get { return (IEnumerable) GetValue(SelectedItemsProperty); }
			set { SetValue(SelectedItemsProperty, value); }
		}

		protected override void OnAttached()
		{
			AssociatedObject.SelectionChanged += AssociatedObjectSelectionChanged;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.SelectionChanged -= AssociatedObjectSelectionChanged;
		}

		/// <summary>
		/// Updates the behavior's SelectedItems property
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AssociatedObjectSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A fresh array is a new reference each time, so the property always changes and
			// notifies. It does not follow later selection changes. An empty selection yields an
			// empty array, not null.
			object[] selection = new object[AssociatedObject.SelectedItems.Count];
			AssociatedObject.SelectedItems.CopyTo(selection, 0);
			SelectedItems = selection;
		}
	}
}
