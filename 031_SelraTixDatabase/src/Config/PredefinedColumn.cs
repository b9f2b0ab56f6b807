/*
 * Describes one column of a predefined table as read from XML attributes: its name, key and
 * required flags, data type and size, value range, and the table and column it refers to. Each
 * attribute fills one property. An attribute absent from the XML leaves strings null, booleans
 * false and Size zero.
 */
#region Using Directives

using System.Xml.Serialization;

#endregion

namespace SelraTix.Database.Config
{
    [XmlType("PredefinedColumn")]
    public class PredefinedColumn
    {
        #region Properties

        [XmlAttribute("ColumnName")]
        public string ColumnName { get; set; }


        [XmlAttribute("IsPrimaryKey")]
        public bool IsPrimaryKey { get; set; }


        [XmlAttribute("IsRequired")]
        public bool IsRequired { get; set; }


        [XmlAttribute("IsLocalizable")]
        public bool IsLocalizable { get; set; }


        [XmlAttribute("IsTemporary")]
        public bool IsTemporary { get; set; }


        [XmlAttribute("Type")]
        public string Type { get; set; }


        [XmlAttribute("Size")]
        public int Size { get; set; }


        [XmlAttribute("IsGUID")]
        public bool IsGUID { get; set; }


        /// <summary>
        /// MinValue and MaxValue are kept as raw strings and are not parsed here.
        /// </summary>
        [XmlAttribute("MinValue")]
        public string MinValue { get; set; }


        [XmlAttribute("MaxValue")]
        public string MaxValue { get; set; }


        [XmlAttribute("KeyTable")]
        public string KeyTable { get; set; }


        [XmlAttribute("KeyColumn")]
        public string KeyColumn { get; set; }


        [XmlAttribute("Category")]
        public string Category { get; set; }


        [XmlAttribute("Set")]
        public string Set { get; set; }


        [XmlAttribute("Description")]
        public string Description { get; set; }

        #endregion
    }
}
