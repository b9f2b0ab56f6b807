using System.Linq;

using SelraTix.TableReferences;
using SelraTix.UI.Common;

namespace SelraTix.Models;

/// <summary>
/// Derived class for a <see cref="TreeViewNode{TrackedReference}" /> used solely to allow for a different GUI than the normal expanded view.
/// </summary>
public class CascadeUpdateAndDeleteTreeNode : TreeViewNode<TrackedReference>
{
	/// <summary>
	/// Gets or sets the display value for the treeview node.
	/// </summary>
	/// <value>The display value.</value>
	/// <remarks>In this case we don't ever have multiple items, so we can safely assume there's only one</remarks>
	public override string DisplayValue
	{
		// Only the first item is used for the label, for example "File - key".
		get =>
			Items.First().ReferencedRow.Table.TableName + " - " + Items.First().ReferencedRow.PrimaryKey;

		// Setting the label is ignored, because the getter always computes it.
		set => base.DisplayValue = value;
	}
}
