using System.Windows;
using System.Windows.Controls;
using SelraTix.Database;

namespace SelraTix.AttachedProperties
{
	/// <summary>
	/// Attached property holding the MSI data object of a DataGrid cell.
	/// </summary>
	public static class DataGridCellPropertyExtensions
	{
		/// <summary>
		/// Registered with DataGridCell as owner under a name differing from the field; only a
		/// getter is provided.
		/// </summary>
		public static DependencyProperty MsiDataObjectPath =
			DependencyProperty.RegisterAttached("MsiDataObjectPathOnCell",
				typeof(object), typeof(DataGridCell),
				new FrameworkPropertyMetadata(null));

		public static MsiDataObject GetMsiDataObject(this DependencyObject obj)
		{
			return (MsiDataObject) obj.GetValue(MsiDataObjectPath);
		}
	}
}
