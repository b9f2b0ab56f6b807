/*
 * XML root holding the list of predefined table entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SelraTix.Commons.Config;

namespace SelraTix.Database.Config
{
    /// <summary>
    /// Each `PredefinedTable` element sits directly under this root.
    /// </summary>
    [XmlRoot(ElementName = "PredefinedTables")]
    public class PredefinedTableRoot : IConfigRoot
    {
        [XmlElement(ElementName = "PredefinedTable")]
        public List<PredefinedTable> Tables { get; set; }
    }
}
