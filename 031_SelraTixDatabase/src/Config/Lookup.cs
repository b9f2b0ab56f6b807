/*
 * Defines the XML shape of a named lookup list and its code and display pairs. A LookupValue
 * renders through ToString as its DisplayValue rather than its Code.
 */
#region

using System.Collections.Generic;
using System.Xml.Serialization;

#endregion

namespace SelraTix.Database.Config
{
    [XmlType("Lookup")]
    public class Lookup
    {
        #region Properties

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlElement("LookupValue")]
        public List<LookupValue> LookupValues { get; set; }

        #endregion
    }

    [XmlType("LookupValue")]
    public class LookupValue
    {
        #region Properties

        [XmlAttribute("Code")]
        public string Code { get; set; }

        [XmlAttribute("DisplayValue")]
        public string DisplayValue { get; set; }

        #endregion

        public override string ToString()
        {
            return DisplayValue;
        }
    }
}
