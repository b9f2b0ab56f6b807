namespace SelraTix.Msix.Package {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="CT_DefaultTile", Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    public class CT_DefaultTile1 {
        
        private CT_TileUpdate tileUpdateField;
        
        private CT_DefaultTileShowOn[] showNameOnTilesField;
        
        private object holoContentChoiceField;
        
        private MixedRealityModel mixedRealityModelField;
        
        private string wide310x150LogoField;
        
        private string square310x310LogoField;
        
        private string square71x71LogoField;
        
        private string shortNameField;
        
        /// <remarks/>
        public CT_TileUpdate TileUpdate {
            get {
                return this.tileUpdateField;
            }
            set {
                this.tileUpdateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ShowOn", IsNullable=false)]
        public CT_DefaultTileShowOn[] ShowNameOnTiles {
            get {
                return this.showNameOnTilesField;
            }
            set {
                this.showNameOnTilesField = value;
            }
        }
        
        /// <remarks/>
        public object HoloContentChoice {
            get {
                return this.holoContentChoiceField;
            }
            set {
                this.holoContentChoiceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/5")]
        public MixedRealityModel MixedRealityModel {
            get {
                return this.mixedRealityModelField;
            }
            set {
                this.mixedRealityModelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Wide310x150Logo {
            get {
                return this.wide310x150LogoField;
            }
            set {
                this.wide310x150LogoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Square310x310Logo {
            get {
                return this.square310x310LogoField;
            }
            set {
                this.square310x310LogoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Square71x71Logo {
            get {
                return this.square71x71LogoField;
            }
            set {
                this.square71x71LogoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShortName {
            get {
                return this.shortNameField;
            }
            set {
                this.shortNameField = value;
            }
        }
    }
}
