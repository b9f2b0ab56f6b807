namespace SelraTix.Msix.Package {
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public class CT_FileTypeAssociationEditFlags {
        
        private bool openIsSafeField;
        
        private bool openIsSafeFieldSpecified;
        
        private bool alwaysUnsafeField;
        
        private bool alwaysUnsafeFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OpenIsSafe {
            get {
                return this.openIsSafeField;
            }
            set {
                this.openIsSafeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OpenIsSafeSpecified {
            get {
                return this.openIsSafeFieldSpecified;
            }
            set {
                this.openIsSafeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AlwaysUnsafe {
            get {
                return this.alwaysUnsafeField;
            }
            set {
                this.alwaysUnsafeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlwaysUnsafeSpecified {
            get {
                return this.alwaysUnsafeFieldSpecified;
            }
            set {
                this.alwaysUnsafeFieldSpecified = value;
            }
        }
    }
}
