namespace SelraTix.Msix.Package {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CT_FileTypeAssociation1))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    [System.Xml.Serialization.XmlRootAttribute("FileTypeAssociation", Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10", IsNullable=false)]
    public class CT_FileTypeAssociation {
        
        private string displayNameField;
        
        private Logo logo1Field;
        
        private Logo1 logo2Field;
        
        private Logo2 logo3Field;
        
        private string infoTipField;
        
        private CT_FileTypeAssociationEditFlags editFlagsField;
        
        private object[] supportedFileTypesField;
        
        private object fileTypeAssociationSupportedVerbsChoiceField;
        
        private KindMapKind[] kindMapField;
        
        private string[] migrationProgIdsField;
        
        private ThumbnailHandler thumbnailHandlerField;
        
        private DesktopPreviewHandler desktopPreviewHandlerField;
        
        private DesktopPropertyHandler desktopPropertyHandlerField;
        
        private OleClass oleClassField;
        
        private PropertyLists propertyListsField;
        
        private string progIdField;
        
        private string progId1Field;
        
        private string nameField;
        
        private ST_DesiredView desiredViewField;
        
        private bool desiredViewFieldSpecified;
        
        private bool useUrlField;
        
        private bool useUrlFieldSpecified;
        
        private bool allowSilentDefaultTakeOverField;
        
        private bool allowSilentDefaultTakeOverFieldSpecified;
        
        private string thumbnailTypeOverlayField;
        
        private ST_Launch launchField;
        
        private bool launchFieldSpecified;
        
        /// <remarks/>
        public string DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Logo", Namespace="http://schemas.microsoft.com/appx/manifest/preview/windows10/msixappcompat" +
            "support/3")]
        public Logo Logo1 {
            get {
                return this.logo1Field;
            }
            set {
                this.logo1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Logo", Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/7")]
        public Logo1 Logo2 {
            get {
                return this.logo2Field;
            }
            set {
                this.logo2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Logo", Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10")]
        public Logo2 Logo3 {
            get {
                return this.logo3Field;
            }
            set {
                this.logo3Field = value;
            }
        }
        
        /// <remarks/>
        public string InfoTip {
            get {
                return this.infoTipField;
            }
            set {
                this.infoTipField = value;
            }
        }
        
        /// <remarks/>
        public CT_FileTypeAssociationEditFlags EditFlags {
            get {
                return this.editFlagsField;
            }
            set {
                this.editFlagsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("FileType", typeof(FileType), Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/10", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("FileType", typeof(CT_FTASupportedFileTypesFileType), IsNullable=false)]
        public object[] SupportedFileTypes {
            get {
                return this.supportedFileTypesField;
            }
            set {
                this.supportedFileTypesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SupportedVerbs", typeof(SupportedVerbs), Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/2")]
        public object FileTypeAssociationSupportedVerbsChoice {
            get {
                return this.fileTypeAssociationSupportedVerbsChoiceField;
            }
            set {
                this.fileTypeAssociationSupportedVerbsChoiceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
        [System.Xml.Serialization.XmlArrayItemAttribute("Kind", IsNullable=false)]
        public KindMapKind[] KindMap {
            get {
                return this.kindMapField;
            }
            set {
                this.kindMapField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilitie" +
            "s/3")]
        [System.Xml.Serialization.XmlArrayItemAttribute("MigrationProgId", IsNullable=false)]
        public string[] MigrationProgIds {
            get {
                return this.migrationProgIdsField;
            }
            set {
                this.migrationProgIdsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/2")]
        public ThumbnailHandler ThumbnailHandler {
            get {
                return this.thumbnailHandlerField;
            }
            set {
                this.thumbnailHandlerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/2")]
        public DesktopPreviewHandler DesktopPreviewHandler {
            get {
                return this.desktopPreviewHandlerField;
            }
            set {
                this.desktopPreviewHandlerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/2")]
        public DesktopPropertyHandler DesktopPropertyHandler {
            get {
                return this.desktopPropertyHandlerField;
            }
            set {
                this.desktopPropertyHandlerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/2")]
        public OleClass OleClass {
            get {
                return this.oleClassField;
            }
            set {
                this.oleClassField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/3")]
        public PropertyLists PropertyLists {
            get {
                return this.propertyListsField;
            }
            set {
                this.propertyListsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/preview/windows10/msixappcompat" +
            "support")]
        public string ProgId {
            get {
                return this.progIdField;
            }
            set {
                this.progIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ProgId", Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/7")]
        public string ProgId1 {
            get {
                return this.progId1Field;
            }
            set {
                this.progId1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ST_DesiredView DesiredView {
            get {
                return this.desiredViewField;
            }
            set {
                this.desiredViewField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DesiredViewSpecified {
            get {
                return this.desiredViewFieldSpecified;
            }
            set {
                this.desiredViewFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/2")]
        public bool UseUrl {
            get {
                return this.useUrlField;
            }
            set {
                this.useUrlField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UseUrlSpecified {
            get {
                return this.useUrlFieldSpecified;
            }
            set {
                this.useUrlFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/2")]
        public bool AllowSilentDefaultTakeOver {
            get {
                return this.allowSilentDefaultTakeOverField;
            }
            set {
                this.allowSilentDefaultTakeOverField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowSilentDefaultTakeOverSpecified {
            get {
                return this.allowSilentDefaultTakeOverFieldSpecified;
            }
            set {
                this.allowSilentDefaultTakeOverFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/5")]
        public string ThumbnailTypeOverlay {
            get {
                return this.thumbnailTypeOverlayField;
            }
            set {
                this.thumbnailTypeOverlayField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/8")]
        public ST_Launch Launch {
            get {
                return this.launchField;
            }
            set {
                this.launchField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LaunchSpecified {
            get {
                return this.launchFieldSpecified;
            }
            set {
                this.launchFieldSpecified = value;
            }
        }
    }
}
