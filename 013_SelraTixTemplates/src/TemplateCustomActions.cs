/*
 * Root element of CustomActions.xml; the actions appear as repeated child elements with no
 * wrapping list element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    [XmlRoot("TemplateCustomActions")]
    public class TemplateCustomActions
    {
        /// <summary>
        /// Because XmlElement is on the list, each item is written directly under the root as its
        /// own TemplateCustomAction element.
        /// </summary>
        [XmlElement("TemplateCustomAction")]
        public List<TemplateCustomAction> Elements { get; set; }
    }
}
