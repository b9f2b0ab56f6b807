/*
 * Combines six reference builders into a single sorted list of links for a selected row. Each
 * builder receives the same row independently, and their results are concatenated and then sorted
 * by display priority, table name and key. The builders are created once per instance and shared
 * by both public methods. As a result, a builder's caches, such as the formatted-reference caches,
 * persist across calls to either method.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Database;

namespace SelraTix.TableReferences
{
    internal class MsiTableRelationshipBuilder : IMsiTableRelationshipBuilder
    {
        #region Attributes

        /// <summary>
        /// Holds all six builders in a fixed order; BuildReferences runs them in this order before
        /// sorting.
        /// </summary>
        private readonly IReadOnlyCollection<IMsiTableReferenceBuilder> _builders;
        private readonly IMsiTableReferenceBuilder _ownsForeignKeyReferenceBuilder;
        private readonly IMsiTableReferenceBuilder _ownsCustomReferenceBuilder;
        private readonly IMsiTableReferenceBuilder _formattedTypeOwnsReferenceBuilder;
        private readonly IMsiTableReferenceBuilder _ownedByForeignKeyReferenceBuilder;
        private readonly IMsiTableReferenceBuilder _ownedByCustomReferenceBuilder;
        private readonly IMsiTableReferenceBuilder _formattedTypeOwnedByReferenceBuilder;

        #endregion

        #region Constructors

        internal MsiTableRelationshipBuilder()
        {
            _ownsForeignKeyReferenceBuilder = new OwnsForeignKeyReferenceBuilder();
            _ownsCustomReferenceBuilder = new OwnsCustomReferenceBuilder();
            _formattedTypeOwnsReferenceBuilder = new FormattedTypeOwnsReferenceBuilder();
            _ownedByForeignKeyReferenceBuilder = new OwnedByForeignKeyReferenceBuilder();
            _ownedByCustomReferenceBuilder = new OwnedByCustomReferenceBuilder();
            _formattedTypeOwnedByReferenceBuilder = new FormattedTypeOwnedByReferenceBuilder();
            
            var collection = new List<IMsiTableReferenceBuilder>
            {
                _ownsForeignKeyReferenceBuilder,
                _ownsCustomReferenceBuilder,
                _formattedTypeOwnsReferenceBuilder,
                _ownedByForeignKeyReferenceBuilder,
                _ownedByCustomReferenceBuilder,
                _formattedTypeOwnedByReferenceBuilder
            };
            // AsReadOnly wraps the list, so the field exposes no Add or Remove.
            _builders = collection.AsReadOnly();
        }

        #endregion

        #region IMsiTableRelationshipBuilder

        /// <summary>
        /// Build the list of references for corresponding data row
        /// </summary>
        /// <param name="selectedRow">Data row used for building references</param>
        /// <returns>List of references for the data row</returns>
        public IList<TrackedReference> BuildReferences(MsiDataRow selectedRow)
        {
            var result = new List<TrackedReference>();
            foreach (var builder in _builders)
            {
                result.AddRange(builder.Build(selectedRow));
            }

            // Ascending order puts owned-by references, which have priority int.MinValue, before
            // owns references at int.MaxValue. Within each group, entries are ordered by table
            // name and then by key.
            return result
                .OrderBy(x => x.DisplayPriority)
                .ThenBy(y => y.TableName)
                .ThenBy(z => z.Key)
                .ToList();
        }

        /// <summary>
        /// Build the list of owned references for corresponding data row
        /// </summary>
        /// <param name="selectedRow">Data row using for building owned references</param>
        /// <returns>List of owned references data row</returns>
        public IList<TrackedReference> BuildOwnedReferences(MsiDataRow selectedRow)
        {
            // Runs only the three builders that produce ArrowDown references, meaning rows
            // elsewhere that point at the selected row.
            var result = new List<TrackedReference>();
            result.AddRange(_ownsForeignKeyReferenceBuilder.Build(selectedRow));
            result.AddRange(_ownsCustomReferenceBuilder.Build(selectedRow));
            result.AddRange(_formattedTypeOwnsReferenceBuilder.Build(selectedRow));
            return result
                .OrderBy(x => x.DisplayPriority)
                .ThenBy(y => y.TableName)
                .ThenBy(z => z.Key)
                .ToList();
        }

        #endregion
    }
}
