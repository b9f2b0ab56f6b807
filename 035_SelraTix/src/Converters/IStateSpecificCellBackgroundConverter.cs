/*
 * Contract that chooses a background brush for a given DataGrid cell.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace SelraTix.Converters
{
	public interface IStateSpecificCellBackgroundConverter
	{
		Brush Convert(DataGridCell dataGridCell);
	}
}
