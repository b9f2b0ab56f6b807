/*
 * XML root holding the list of predefined reference entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SelraTix.Commons.Config;

namespace SelraTix.Database.Config
{
    /// <summary>
    /// Each `PredefinedReference` element sits directly under this root, with no wrapping list
    /// element.
    /// </summary>
    [XmlRoot(ElementName = "PredefinedReferences")]
    public class PredefinedReferences : IConfigRoot
    {
        [XmlElement(ElementName = "PredefinedReference")]
        public List<PredefinedReference> References { get; set; }
    }
}
