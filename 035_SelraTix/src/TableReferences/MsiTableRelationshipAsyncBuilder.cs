/*
 * Gathers the tracked references of a selected MSI row from reference builders resolved through
 * DependencyManager and returns them sorted by display priority, then table name, then key.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.TableReferences
{
    public class MsiTableRelationshipAsyncBuilder : IMsiTableRelationshipAsyncBuilder
    {
        
        public IList<TrackedReference> BuildReferencesAsync(MsiDataRow selectedRow)
        {
            var references = new List<TrackedReference>();
            // Asks every registered IMsiTableReferenceBuilder in turn, so registering another
            // builder adds its results here.
            foreach (var tableReferenceBuilder in DependencyManager.FindAll<IMsiTableReferenceBuilder>())
            {
                references.AddRange(tableReferenceBuilder.Build(selectedRow));
            }
            return references
                .OrderBy(x => x.DisplayPriority)
                .ThenBy(y => y.TableName)
                .ThenBy( z => z.Key)
                .ToList();
        }

        /// <summary>
        /// Uses only the two ownership builders, foreign-key ownership before custom ownership, and
        /// then applies the same three-level sort.
        /// </summary>
        public IList<TrackedReference> BuildOwnedReferences(MsiDataRow selectedRow)
        {
            var references = new List<TrackedReference>();
            references.AddRange(DependencyManager.Find<OwnsForeignKeyReferenceBuilder>().Build(selectedRow));
            references.AddRange(DependencyManager.Find<OwnsCustomReferenceBuilder>().Build(selectedRow));
            return references
                .OrderBy(x => x.DisplayPriority)
                .ThenBy(y => y.TableName)
                .ThenBy( z => z.Key)
                .ToList();
        }

    }
}
