namespace SelraTix.Msix.Package {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="CT_FileTypeAssociation", Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
    [System.Xml.Serialization.XmlRootAttribute("FileTypeAssociation", Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/3", IsNullable=false)]
    public class CT_FileTypeAssociation1 : CT_FileTypeAssociation {
        
        private string parametersField;
        
        private ST_MultiSelectModel multiSelectModelField;
        
        private bool multiSelectModelFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Parameters {
            get {
                return this.parametersField;
            }
            set {
                this.parametersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ST_MultiSelectModel MultiSelectModel {
            get {
                return this.multiSelectModelField;
            }
            set {
                this.multiSelectModelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MultiSelectModelSpecified {
            get {
                return this.multiSelectModelFieldSpecified;
            }
            set {
                this.multiSelectModelFieldSpecified = value;
            }
        }
    }
}
