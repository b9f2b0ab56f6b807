using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SelraTix.Msix.Package {
    /// <remarks/>
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/2")]
    [XmlRootAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/2", IsNullable=false)]
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public class DesktopPropertyHandler {
        
        private string clsidField;
        
        private bool manualSafeSaveField;
        
        private bool manualSafeSaveFieldSpecified;
        
        private bool enableShareDenyNoneField;
        
        private bool enableShareDenyNoneFieldSpecified;
        
        private bool enableShareDenyWriteField;
        
        private bool enableShareDenyWriteFieldSpecified;
        
        private bool noOplockField;
        
        private bool noOplockFieldSpecified;
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Clsid {
            get {
                return this.clsidField;
            }
            set {
                this.clsidField = value;
            }
        }
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool ManualSafeSave {
            get {
                return this.manualSafeSaveField;
            }
            set {
                this.manualSafeSaveField = value;
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool ManualSafeSaveSpecified {
            get {
                return this.manualSafeSaveFieldSpecified;
            }
            set {
                this.manualSafeSaveFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool EnableShareDenyNone {
            get {
                return this.enableShareDenyNoneField;
            }
            set {
                this.enableShareDenyNoneField = value;
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool EnableShareDenyNoneSpecified {
            get {
                return this.enableShareDenyNoneFieldSpecified;
            }
            set {
                this.enableShareDenyNoneFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool EnableShareDenyWrite {
            get {
                return this.enableShareDenyWriteField;
            }
            set {
                this.enableShareDenyWriteField = value;
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool EnableShareDenyWriteSpecified {
            get {
                return this.enableShareDenyWriteFieldSpecified;
            }
            set {
                this.enableShareDenyWriteFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool NoOplock {
            get {
                return this.noOplockField;
            }
            set {
                this.noOplockField = value;
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool NoOplockSpecified {
            get {
                return this.noOplockFieldSpecified;
            }
            set {
                this.noOplockFieldSpecified = value;
            }
        }
    }
}
