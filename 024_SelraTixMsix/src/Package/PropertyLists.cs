namespace SelraTix.Msix.Package {
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/3")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/3", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public class PropertyLists {
        
        private PropertyListsPropertyList[] propertyListField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("PropertyList")]
        public PropertyListsPropertyList[] PropertyList {
            get {
                return this.propertyListField;
            }
            set {
                this.propertyListField = value;
            }
        }
    }
}
