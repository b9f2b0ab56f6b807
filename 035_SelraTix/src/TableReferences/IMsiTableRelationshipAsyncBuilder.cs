/*
 * Contract for building the lists of references (all references or owned ones) for a selected MSI
 * row.
 */
using System.Collections.Generic;
using SelraTix.Database;

namespace SelraTix.TableReferences
{
    public interface IMsiTableRelationshipAsyncBuilder
    {
        IList<TrackedReference> BuildReferencesAsync(MsiDataRow selectedRow);
        IList<TrackedReference> BuildOwnedReferences(MsiDataRow selectedRow);
    }
}
