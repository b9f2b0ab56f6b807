using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SelraTix.Msix.Package {
    /// <remarks/>
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/3")]
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public class PropertyListsPropertyList {
        
        private ST_Property propertyField;
        
        private string valueField;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public ST_Property Property {
            get {
                return this.propertyField;
            }
            set {
                this.propertyField = value;
            }
        }
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
