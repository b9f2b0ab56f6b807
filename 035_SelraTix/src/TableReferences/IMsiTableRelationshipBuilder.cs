/*
 * Contract that builds two lists of tracked references for a selected row: all of its references,
 * and only the references it owns.
 */
using System.Collections.Generic;
using SelraTix.Database;
using SelraTix.TableReferences.Model;

namespace SelraTix.TableReferences
{
	public interface IMsiTableRelationshipBuilder
	{
		IList<TrackedReference> BuildReferences(MsiDataRow selectedRow);
		IList<TrackedReference> BuildOwnedReferences(MsiDataRow selectedRow);

	}
}
