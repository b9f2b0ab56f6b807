/*
 * Holds primary key column names that callers add through the returned list, a chosen name and a
 * confirm flag; setting the choice or the flag raises change notifications.
 */
using System.Collections.Generic;

using SelraTix.Presentation;

namespace SelraTix.Models;

public class PKAppendSelectionModel : NotifyPropertyChangedSupport
{
	private List<string> pkColumns;
	private string selectedValue;
	private bool confirm;

	public PKAppendSelectionModel()
	{
		pkColumns = new List<string>();
		confirm = false;
	}

	public List<string> PKColumns
	{
		get
		{
			return pkColumns;
		}
	}

	public string SelectedValue
	{
		get
		{
			// With no choice made, this picks the last column and keeps it, so [A, B] gives B; an
			// empty list leaves null.
			if (selectedValue == null && pkColumns.Count > 0)
			{
				selectedValue = pkColumns[pkColumns.Count - 1];
			}

			return selectedValue;
		}

		set
		{
			selectedValue = value;
			OnPropertyChanged(nameof(SelectedValue));
		}
	}

	public bool Confirm
	{
		get
		{
			return confirm;
		}

		set
		{
			confirm = value;
			OnPropertyChanged(nameof(Confirm));
		}
	}
}
