/*
 * Carries one link between a selected row and another row, as filled by the reference builders.
 * Exactly one builder sets the PredefinedReference, ForeignKeyReference or FormattedTypeReference
 * property on a given instance.
 */
using SelraTix.Database;
using SelraTix.Database.Config;

namespace SelraTix.TableReferences
{
    public class TrackedReference
    {
        public string Type { get; set; }
        public string TableName { get; set; }
        /// <summary>
        /// The builders store strings here: dotted, "|"-joined, primary key text, or a cell's full
        /// text.
        /// </summary>
        public object Key { get; set; }
        public string Reference { get; set; }
        public MsiDataRow ReferencedRow { get; set; }
        public int DisplayPriority { get; set; }
        public bool IgnoreCascade { get; set; }
        public PredefinedReference PredefinedReference { get; set; }
        public MsiForeignKey ForeignKeyReference { get; set; }
        public FormattedTypeReference FormattedTypeReference { get; set; }
    }
}
