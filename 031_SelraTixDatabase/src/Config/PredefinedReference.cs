/*
 * XML-bound description of one foreign-key-like link from a table column to a referenced table
 * column. Behaviour hooks (predicate, matcher, cascade update and delete actions) are given in XML
 * as type names. The `*AsString` setters turn each name into an instance with Activator during
 * deserialization. Their getters return null, so XmlSerializer writes none of these attributes
 * back out; only the typed properties carry the hooks at run time.
 */
using System;
using System.Xml.Serialization;

namespace SelraTix.Database.Config
{
    [XmlType(typeName: "PredefinedReference")]
    public class PredefinedReference
    {
        [XmlAttribute(AttributeName = "Table")]
        public string Table { get; set; }

        [XmlAttribute(AttributeName = "Column")]
        public string Column { get; set; }

        [XmlAttribute(AttributeName = "ReferencedTable")]
        public string ReferencedTable { get; set; }

        [XmlAttribute(AttributeName = "ReferencedColumn")]
        public string ReferencedColumn { get; set; }

        /// <summary>
        /// When true, the link is still described but is flagged to be left out of cascading
        /// changes.
        /// </summary>
        [XmlAttribute(AttributeName = "IgnoreCascade")]
        public bool IgnoreCascade { get; set; }

        [XmlAttribute(AttributeName = "Predicate")]
        public string PredicateAsString
        {
            get { return null; }
            set
            {
                // Only the first non-null name is used; a later value, or a Predicate assigned
                // before deserialization, is kept.
                if (Predicate == null && value != null)
                {
                    // Type.GetType needs an assembly-qualified name unless the type lives in the
                    // calling assembly or mscorlib; if it returns null, Activator.CreateInstance
                    // throws, so a bad name fails the whole load.
                    Predicate = (IReferencePredicate) Activator.CreateInstance(Type.GetType(value));
                }
            }
        }

        [XmlIgnore]
        public IReferencePredicate Predicate { get; set; }

        [XmlAttribute(AttributeName = "Matcher")]
        public string MatcherAsString
        {
            get { return null; }
            // Unlike the predicate, each assignment replaces the matcher, and a missing or
            // unresolvable type name throws here.
            set { Matcher = (IReferenceMatcher) Activator.CreateInstance(Type.GetType(value)); }
        }


        /// <summary>
        /// Used when no Matcher attribute is present, so Matcher is non-null after a normal load.
        /// </summary>
        [XmlIgnore]
        public IReferenceMatcher Matcher { get; set; } = new DefaultReferenceMatcher();

        [XmlAttribute(AttributeName = "CascadeUpdateAction")]
        public string CascadeUpdateActionAsString
        {
            get { return null; }
            set
            {
                // The action type needs a public parameterless constructor for Activator to build
                // it.
                CascadeUpdateAction = (IReferenceCascadeUpdateAction) Activator.CreateInstance(Type.GetType(value));
            }
        }

        [XmlIgnore]
        public IReferenceCascadeUpdateAction CascadeUpdateAction { get; set; }

        [XmlAttribute(AttributeName = "CascadeDeleteAction")]
        public string CascadeDeleteActionAsString
        {
            get { return null; }
            set
            {
                CascadeDeleteAction = (IReferenceCascadeDeleteAction) Activator.CreateInstance(Type.GetType(value));
            }
        }

        [XmlIgnore]
        public IReferenceCascadeDeleteAction CascadeDeleteAction { get; set; }
    }
}
