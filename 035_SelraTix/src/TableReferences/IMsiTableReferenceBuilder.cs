/*
 * Contract that produces tracked references for a selected data row.
 */
using SelraTix.TableReferences.Model;
using System.Collections.Generic;

namespace SelraTix.TableReferences
{
	internal interface IMsiTableReferenceBuilder
	{
		IEnumerable<TrackedReference> Build(Database.MsiDataRow selectedRow);
	}
}
