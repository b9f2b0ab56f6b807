/*
 * Maps parts of an MSIX package manifest onto plain classes that
 * System.Xml.Serialization.XmlSerializer reads and writes: the dependencies block, the properties
 * block, and a few leaf elements such as a phone identity and a resource entry. Each class is a
 * set of private fields behind pass-through properties, and the attributes on each property choose
 * the XML name, the namespace and whether it becomes an element or an attribute. A value-typed
 * member that may be absent is paired with an XmlIgnore'd ...Specified flag: the serializer writes
 * the value only when that flag is true, and sets the flag when it reads the value.
 * Reference-typed members and arrays are simply left out of the output when null. CT_Dependencies
 * and CT_Properties hold most of the nested types shown here, so a reader walks from them down
 * into the smaller classes.
 */
namespace SelraTix.Msix.Package {
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CT_Dependencies {
        
        /// <summary>
        /// Flattened array: each entry becomes one TargetDeviceFamily element directly under the
        /// dependencies element, with no wrapper element around them. A null array writes no such
        /// elements at all.
        /// </summary>
        private CT_DependenciesTargetDeviceFamily[] targetDeviceFamilyField;
        
        /// <summary>
        /// Holds two element kinds in one array so that their relative document order survives a
        /// round trip. On read, the element name and namespace choose the class (a
        /// PackageDependency element builds CT_DependenciesPackageDependency; the uap 13
        /// HostRuntimeDependency builds HostRuntimeDependency). On write, each entry's runtime type
        /// chooses the element name. An entry of any other type makes serialization fail.
        /// </summary>
        private object[] itemsField;
        
        /// <summary>
        /// Typed as object with no XmlElement attribute, so the element takes the property's own
        /// name and no element-to-class mapping is declared for it. Unlike Items, nothing here
        /// tells the reader which class to build from the element's content.
        /// </summary>
        private object mainPackageDependencyChoiceField;
        
        /// <summary>
        /// Each array entry becomes one element named MainPackageDependencyChoice2. Like the
        /// single-valued choice above, it is typed as object with no list of allowed classes.
        /// </summary>
        private object[] mainPackageDependencyChoice2Field;
        
        /// <summary>
        /// One DriverDependency element per entry, in the uap 5 namespace. Each entry carries its
        /// own list of driver constraints.
        /// </summary>
        private DriverDependency[] driverDependencyField;
        
        /// <summary>
        /// One OSPackageDependency element per entry, in the uap 7 namespace. It keeps only a name
        /// and a version string.
        /// </summary>
        private OSPackageDependency[] oSPackageDependencyField;
        
        /// <summary>
        /// A single value rather than an array, so at most one uap 10 HostRuntimeDependency element
        /// is written from here. The uap 13 element of the same local name goes into Items instead.
        /// The namespace is the only thing that tells the two apart in the XML.
        /// </summary>
        private HostRuntimeDependency1 hostRuntimeDependencyField;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("TargetDeviceFamily")]
        public CT_DependenciesTargetDeviceFamily[] TargetDeviceFamily {
            // Returns the stored array reference itself, so a caller who changes its entries
            // changes this object's content too.
            get {
                return this.targetDeviceFamilyField;
            }
            // Accepts any array, or null, with no check. An empty array and a null array both
            // write no TargetDeviceFamily elements.
            set {
                this.targetDeviceFamilyField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("HostRuntimeDependency", typeof(HostRuntimeDependency), Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/13")]
        [global::System.Xml.Serialization.XmlElementAttribute("PackageDependency", typeof(CT_DependenciesPackageDependency), Namespace="http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
        public object[] Items {
            // Readers must test each entry's runtime type, because package dependencies and host
            // runtime dependencies share this one array.
            get {
                return this.itemsField;
            }
            // The setter does no type check. An entry of an unlisted type is only rejected when
            // the object is serialized.
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        public object MainPackageDependencyChoice {
            get {
                return this.mainPackageDependencyChoiceField;
            }
            set {
                this.mainPackageDependencyChoiceField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("MainPackageDependencyChoice2")]
        public object[] MainPackageDependencyChoice2 {
            get {
                return this.mainPackageDependencyChoice2Field;
            }
            set {
                this.mainPackageDependencyChoice2Field = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("DriverDependency", Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/5")]
        public DriverDependency[] DriverDependency {
            get {
                return this.driverDependencyField;
            }
            set {
                this.driverDependencyField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("OSPackageDependency", Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/7")]
        public OSPackageDependency[] OSPackageDependency {
            get {
                return this.oSPackageDependencyField;
            }
            set {
                this.oSPackageDependencyField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
        public HostRuntimeDependency1 HostRuntimeDependency {
            get {
                return this.hostRuntimeDependencyField;
            }
            set {
                this.hostRuntimeDependencyField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CT_DependenciesTargetDeviceFamily {
        
        /// <summary>
        /// Like the other plain XmlAttribute members, Name is written without a namespace prefix.
        /// It is omitted entirely when null.
        /// </summary>
        private string nameField;
        
        /// <summary>
        /// Kept as a string, so no parsing or range check happens here. A dotted four-part value is
        /// stored and written back exactly as it was read.
        /// </summary>
        private string minVersionField;
        
        /// <summary>
        /// Also a raw string. Nothing here compares it with MinVersion, so a maximum lower than the
        /// minimum passes through unchanged.
        /// </summary>
        private string maxVersionTestedField;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string MinVersion {
            get {
                return this.minVersionField;
            }
            set {
                this.minVersionField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string MaxVersionTested {
            get {
                return this.maxVersionTestedField;
            }
            set {
                this.maxVersionTestedField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CT_DependenciesPackageDependency {
        
        /// <summary>
        /// Name of the package depended on. It is written as an unprefixed attribute and left out
        /// when null.
        /// </summary>
        private string nameField;
        
        /// <summary>
        /// Publisher string, kept as plain text. No format is checked here.
        /// </summary>
        private string publisherField;
        
        /// <summary>
        /// Minimum version as raw text, with the same no-parsing behaviour as the other MinVersion
        /// members in this file.
        /// </summary>
        private string minVersionField;
        
        /// <summary>
        /// Stored as ushort, so only 0 to 65535 fits. Attribute text outside that range, or text
        /// that is not a number, makes reading the element fail. The value is written only when
        /// MaxMajorVersionTestedSpecified is true.
        /// </summary>
        private ushort maxMajorVersionTestedField;
        
        /// <summary>
        /// False by default. A new object given MaxMajorVersionTested = 5 still writes no attribute
        /// until this flag is set to true. After a read, true means the attribute was present.
        /// </summary>
        private bool maxMajorVersionTestedFieldSpecified;
        
        /// <summary>
        /// Written as an xs:boolean attribute ("true" or "false"). It is qualified with the uap 6
        /// namespace, unlike the unprefixed Name, Publisher and MinVersion attributes beside it.
        /// </summary>
        private bool optionalField;
        
        /// <summary>
        /// Gates the Optional attribute. With this false, Optional = true is still left out of the
        /// output.
        /// </summary>
        private bool optionalFieldSpecified;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Publisher {
            get {
                return this.publisherField;
            }
            set {
                this.publisherField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string MinVersion {
            get {
                return this.minVersionField;
            }
            set {
                this.minVersionField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort MaxMajorVersionTested {
            // Returns 0 both when the attribute was absent and when it was an explicit 0. Only
            // MaxMajorVersionTestedSpecified separates these two cases.
            get {
                return this.maxMajorVersionTestedField;
            }
            set {
                this.maxMajorVersionTestedField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxMajorVersionTestedSpecified {
            // XmlIgnore keeps this flag out of the XML. It exists only to steer the serializer.
            get {
                return this.maxMajorVersionTestedFieldSpecified;
            }
            set {
                this.maxMajorVersionTestedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/6")]
        public bool Optional {
            // When OptionalSpecified is false after a read, this is the bool default, false, not a
            // value taken from the manifest.
            get {
                return this.optionalField;
            }
            set {
                this.optionalField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OptionalSpecified {
            get {
                return this.optionalFieldSpecified;
            }
            set {
                this.optionalFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/13", IsNullable=false)]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/13")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class HostRuntimeDependency {
        
        /// <summary>
        /// Same three strings as HostRuntimeDependency1, but a separate class because its namespace
        /// is uap 13. Moving data between the two needs a field-by-field copy. XmlRoot also lets
        /// this class be serialized as a document root by itself.
        /// </summary>
        private string nameField;
        
        /// <summary>
        /// Publisher text, with no format check.
        /// </summary>
        private string publisherField;
        
        /// <summary>
        /// Minimum version as a raw string, stored unparsed.
        /// </summary>
        private string minVersionField;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            // A null Name leaves the attribute out when serialized, and reads back as null.
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Publisher {
            get {
                return this.publisherField;
            }
            set {
                this.publisherField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string MinVersion {
            get {
                return this.minVersionField;
            }
            set {
                this.minVersionField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/5", IsNullable=false)]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/5")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DriverDependency {
        
        /// <summary>
        /// Flattened: one DriverConstraint element per entry directly inside DriverDependency, with
        /// no wrapper element.
        /// </summary>
        private DriverDependencyDriverConstraint[] driverConstraintField;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("DriverConstraint")]
        public DriverDependencyDriverConstraint[] DriverConstraint {
            get {
                return this.driverConstraintField;
            }
            set {
                this.driverConstraintField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/5")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DriverDependencyDriverConstraint {
        
        /// <summary>
        /// Constraint name as an unprefixed attribute, left out when null.
        /// </summary>
        private string nameField;
        
        /// <summary>
        /// Minimum version kept as text. It is independent of MinDate, and either one can be given
        /// without the other.
        /// </summary>
        private string minVersionField;
        
        /// <summary>
        /// DataType "date" maps this to xs:date, so only the calendar date is written and any time
        /// of day is dropped on output. It is written only when MinDateSpecified is true.
        /// </summary>
        private System.DateTime minDateField;
        
        /// <summary>
        /// Set by the reader when a MinDate attribute was present. It must be set by hand before
        /// writing a date.
        /// </summary>
        private bool minDateFieldSpecified;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string MinVersion {
            get {
                return this.minVersionField;
            }
            set {
                this.minVersionField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime MinDate {
            // Without the attribute this returns default(DateTime), which is not a real
            // constraint. Check MinDateSpecified first.
            get {
                return this.minDateField;
            }
            set {
                this.minDateField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinDateSpecified {
            get {
                return this.minDateFieldSpecified;
            }
            set {
                this.minDateFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/7", IsNullable=false)]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/7")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class OSPackageDependency {
        
        /// <summary>
        /// Name of the OS package, an unprefixed attribute left out when null.
        /// </summary>
        private string nameField;
        
        /// <summary>
        /// Version as raw text. Unlike the other dependency types it is a single Version rather
        /// than a minimum, and nothing here parses it.
        /// </summary>
        private string versionField;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            // Returns whatever was last read or set, null included.
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlRootAttribute("HostRuntimeDependency", Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/10", IsNullable=false)]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class HostRuntimeDependency1 {
        
        /// <summary>
        /// XmlRoot names the element HostRuntimeDependency in the uap 10 namespace, so the trailing
        /// 1 in the class name never appears in the XML.
        /// </summary>
        private string nameField;
        
        /// <summary>
        /// Publisher text, unchecked.
        /// </summary>
        private string publisherField;
        
        /// <summary>
        /// Minimum version, stored as given.
        /// </summary>
        private string minVersionField;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string Publisher {
            get {
                return this.publisherField;
            }
            set {
                this.publisherField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string MinVersion {
            get {
                return this.minVersionField;
            }
            set {
                this.minVersionField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CT_Enforcement {
        
        /// <summary>
        /// An enum attribute with no Specified flag, so it is always written, even if never set. In
        /// that case it takes the value of default(ST_Enforcement).
        /// </summary>
        private ST_Enforcement enforcementField;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public ST_Enforcement Enforcement {
            get {
                return this.enforcementField;
            }
            set {
                this.enforcementField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlRootAttribute("RegistryWriteVirtualization", Namespace="http://schemas.microsoft.com/appx/manifest/virtualization/windows10", IsNullable=false)]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/virtualization/windows10")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CT_RegistryWriteVirtualization {
        
        /// <summary>
        /// Wrapper element around the list of excluded registry keys. A null value leaves the whole
        /// ExcludedKeys element out.
        /// </summary>
        private CT_RegistryWriteVirtualizationExcludedKeys excludedKeysField;

        /// <remarks/>
        public CT_RegistryWriteVirtualizationExcludedKeys ExcludedKeys {
            get {
                return this.excludedKeysField;
            }
            set {
                this.excludedKeysField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/virtualization/windows10")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CT_RegistryWriteVirtualizationExcludedKeys {
        
        /// <summary>
        /// Each string becomes the text of one ExcludedKey element inside the wrapper. Key text is
        /// not checked or normalised.
        /// </summary>
        private string[] excludedKeyField;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("ExcludedKey")]
        public string[] ExcludedKey {
            get {
                return this.excludedKeyField;
            }
            set {
                this.excludedKeyField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlRootAttribute("FileSystemWriteVirtualization", Namespace="http://schemas.microsoft.com/appx/manifest/virtualization/windows10", IsNullable=false)]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/virtualization/windows10")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CT_FileSystemWriteVirtualization {
        
        /// <summary>
        /// Wrapper element around the excluded directories. When null, no ExcludedDirectories
        /// element is written.
        /// </summary>
        private CT_FileSystemWriteVirtualizationExcludedDirectories excludedDirectoriesField;

        /// <remarks/>
        public CT_FileSystemWriteVirtualizationExcludedDirectories ExcludedDirectories {
            get {
                return this.excludedDirectoriesField;
            }
            set {
                this.excludedDirectoriesField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/virtualization/windows10")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CT_FileSystemWriteVirtualizationExcludedDirectories {
        
        /// <summary>
        /// Each string becomes one ExcludedDirectory element's text, in array order.
        /// </summary>
        private string[] excludedDirectoryField;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("ExcludedDirectory")]
        public string[] ExcludedDirectory {
            get {
                return this.excludedDirectoryField;
            }
            set {
                this.excludedDirectoryField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CT_Properties {

        /// <summary>
        /// Framework has no XmlAttribute, so it maps to a child element of Properties rather than
        /// an attribute. Like every bool here, it needs its Specified flag before it is written.
        /// </summary>
        private bool frameworkField;

        /// <summary>
        /// Defaults to false, so a new CT_Properties writes no Framework element until this is set.
        /// </summary>
        private bool frameworkFieldSpecified;

        /// <summary>
        /// Display strings are left out when null. An empty string still writes an empty element.
        /// </summary>
        private string displayNameField;

        private string publisherDisplayNameField;

        /// <summary>
        /// Description text, written as the element's content with no length or format check.
        /// </summary>
        private string descriptionField;

        /// <summary>
        /// Logo holds path text only. Nothing here resolves or checks that the file exists.
        /// </summary>
        private string logoField;

        /// <summary>
        /// Bool element with its own Specified flag. The same absent-or-false ambiguity as
        /// Framework applies on read.
        /// </summary>
        private bool resourcePackageField;

        private bool resourcePackageFieldSpecified;

        /// <summary>
        /// Enum element in the uap namespace. The element's text must match one of
        /// ST_SupportedUsers' serialized names or the read fails.
        /// </summary>
        private ST_SupportedUsers supportedUsersField;

        private bool supportedUsersFieldSpecified;

        /// <summary>
        /// Element in the uap 6 namespace, gated by AllowExecutionSpecified.
        /// </summary>
        private bool allowExecutionField;

        private bool allowExecutionFieldSpecified;

        /// <summary>
        /// Simple enum form of RegistryWriteVirtualization, in the desktop 6 namespace. The complex
        /// form with excluded keys lives in registryWriteVirtualization1Field. The two share a
        /// local name and are told apart only by namespace, so both can be set and both written.
        /// </summary>
        private ST_VirtualizationState registryWriteVirtualizationField;

        private bool registryWriteVirtualizationFieldSpecified;

        /// <summary>
        /// Enum form of FileSystemWriteVirtualization, desktop 6 namespace. Its counterpart in the
        /// virtualization namespace carries excluded directories.
        /// </summary>
        private ST_VirtualizationState fileSystemWriteVirtualizationField;

        private bool fileSystemWriteVirtualizationFieldSpecified;

        /// <summary>
        /// Complex form mapped to the element FileSystemWriteVirtualization. The 1 suffix exists
        /// only so that it can sit beside the enum member of the same XML name.
        /// </summary>
        private CT_FileSystemWriteVirtualization fileSystemWriteVirtualization1Field;

        /// <summary>
        /// Complex registry form with excluded keys. It is a reference type, so it has no Specified
        /// flag, and null omits it.
        /// </summary>
        private CT_RegistryWriteVirtualization registryWriteVirtualization1Field;

        /// <summary>
        /// Element in the namespace built from the two joined string literals on the property. It
        /// is written only when ModificationPackageSpecified is true.
        /// </summary>
        private bool modificationPackageField;

        private bool modificationPackageFieldSpecified;

        /// <summary>
        /// Bool element in the uap 10 namespace, gated by AllowExternalContentSpecified.
        /// </summary>
        private bool allowExternalContentField;

        private bool allowExternalContentFieldSpecified;

        /// <summary>
        /// Reference-typed, so there is no Specified flag: a null value omits the PackageIntegrity
        /// element, and a non-null one is always written.
        /// </summary>
        private PackageIntegrity packageIntegrityField;

        /// <summary>
        /// Null leaves out the AutoUpdate element. When present, it nests the AppInstaller element.
        /// </summary>
        private AutoUpdate autoUpdateField;

        /// <remarks/>
        public bool Framework {
            get {
                return this.frameworkField;
            }
            set {
                // Assigning true here is not enough to emit the element. FrameworkSpecified must
                // also be true.
                this.frameworkField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FrameworkSpecified {
            get {
                return this.frameworkFieldSpecified;
            }
            set {
                this.frameworkFieldSpecified = value;
            }
        }
        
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
        public string PublisherDisplayName {
            get {
                return this.publisherDisplayNameField;
            }
            set {
                this.publisherDisplayNameField = value;
            }
        }
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public string Logo {
            get {
                return this.logoField;
            }
            set {
                this.logoField = value;
            }
        }
        
        /// <remarks/>
        public bool ResourcePackage {
            get {
                return this.resourcePackageField;
            }
            set {
                this.resourcePackageField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResourcePackageSpecified {
            get {
                return this.resourcePackageFieldSpecified;
            }
            set {
                this.resourcePackageFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10")]
        public ST_SupportedUsers SupportedUsers {
            // Returns default(ST_SupportedUsers) when the element was absent.
            // SupportedUsersSpecified tells this apart from an explicit value.
            get {
                return this.supportedUsersField;
            }
            set {
                this.supportedUsersField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SupportedUsersSpecified {
            get {
                return this.supportedUsersFieldSpecified;
            }
            set {
                this.supportedUsersFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/6")]
        public bool AllowExecution {
            get {
                return this.allowExecutionField;
            }
            set {
                this.allowExecutionField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowExecutionSpecified {
            get {
                return this.allowExecutionFieldSpecified;
            }
            set {
                this.allowExecutionFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/6")]
        public ST_VirtualizationState RegistryWriteVirtualization {
            // Reading this tells nothing about excluded keys. Those are only in
            // RegistryWriteVirtualization1.
            get {
                return this.registryWriteVirtualizationField;
            }
            set {
                this.registryWriteVirtualizationField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RegistryWriteVirtualizationSpecified {
            get {
                return this.registryWriteVirtualizationFieldSpecified;
            }
            set {
                this.registryWriteVirtualizationFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/desktop/windows10/6")]
        public ST_VirtualizationState FileSystemWriteVirtualization {
            get {
                return this.fileSystemWriteVirtualizationField;
            }
            set {
                this.fileSystemWriteVirtualizationField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FileSystemWriteVirtualizationSpecified {
            get {
                return this.fileSystemWriteVirtualizationFieldSpecified;
            }
            set {
                this.fileSystemWriteVirtualizationFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("FileSystemWriteVirtualization", Namespace="http://schemas.microsoft.com/appx/manifest/virtualization/windows10")]
        public CT_FileSystemWriteVirtualization FileSystemWriteVirtualization1 {
            // Null unless the manifest had the virtualization-namespace form of this element.
            get {
                return this.fileSystemWriteVirtualization1Field;
            }
            set {
                this.fileSystemWriteVirtualization1Field = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("RegistryWriteVirtualization", Namespace="http://schemas.microsoft.com/appx/manifest/virtualization/windows10")]
        public CT_RegistryWriteVirtualization RegistryWriteVirtualization1 {
            get {
                return this.registryWriteVirtualization1Field;
            }
            set {
                this.registryWriteVirtualization1Field = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities/" +
            "6")]
        public bool ModificationPackage {
            get {
                return this.modificationPackageField;
            }
            set {
                this.modificationPackageField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ModificationPackageSpecified {
            get {
                return this.modificationPackageFieldSpecified;
            }
            set {
                this.modificationPackageFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
        public bool AllowExternalContent {
            get {
                return this.allowExternalContentField;
            }
            set {
                this.allowExternalContentField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowExternalContentSpecified {
            get {
                return this.allowExternalContentFieldSpecified;
            }
            set {
                this.allowExternalContentFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
        public PackageIntegrity PackageIntegrity {
            // A PackageIntegrity object with a null Content still writes an empty PackageIntegrity
            // element.
            get {
                return this.packageIntegrityField;
            }
            set {
                this.packageIntegrityField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/13")]
        public AutoUpdate AutoUpdate {
            get {
                return this.autoUpdateField;
            }
            set {
                this.autoUpdateField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/10", IsNullable=false)]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PackageIntegrity {
        
        /// <summary>
        /// Named after the property, so the child element is Content in the uap 10 namespace. It
        /// carries the Enforcement attribute.
        /// </summary>
        private CT_Enforcement contentField;

        /// <remarks/>
        public CT_Enforcement Content {
            // Null when the PackageIntegrity element had no Content child.
            get {
                return this.contentField;
            }
            set {
                this.contentField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/13", IsNullable=false)]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/13")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AutoUpdate {
        
        /// <summary>
        /// Maps to an AppInstaller child element in the uap 13 namespace. Null omits it.
        /// </summary>
        private AutoUpdateAppInstaller appInstallerField;

        /// <remarks/>
        public AutoUpdateAppInstaller AppInstaller {
            get {
                return this.appInstallerField;
            }
            set {
                this.appInstallerField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10/13")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AutoUpdateAppInstaller {
        
        /// <summary>
        /// File path as an unprefixed attribute. It is kept as text and never resolved or checked
        /// here.
        /// </summary>
        private string fileField;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string File {
            get {
                return this.fileField;
            }
            set {
                this.fileField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/appx/2014/phone/manifest", IsNullable=false)]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/2014/phone/manifest")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PhoneIdentity {
        
        /// <summary>
        /// Attribute text, stored and written as is, with no format check.
        /// </summary>
        private string phoneProductIdField;
        
        /// <summary>
        /// Publisher identifier string, also unparsed. Either attribute can be null and is then
        /// left out.
        /// </summary>
        private string phonePublisherIdField;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string PhoneProductId {
            get {
                return this.phoneProductIdField;
            }
            set {
                this.phoneProductIdField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string PhonePublisherId {
            get {
                return this.phonePublisherIdField;
            }
            set {
                this.phonePublisherIdField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CT_ResourcesResource {
        
        /// <summary>
        /// DataType "language" maps the attribute to xs:language rather than a plain string. It is
        /// unprefixed like the other unqualified attributes.
        /// </summary>
        private string languageField;
        
        /// <summary>
        /// Qualified attribute in the uap namespace, so it is written with that namespace's prefix.
        /// Kept as a string, so a scale value is not parsed to a number.
        /// </summary>
        private string scaleField;
        
        /// <summary>
        /// Qualified enum attribute in the uap namespace, written only when DXFeatureLevelSpecified
        /// is true. Attribute text that matches no ST_DXFeatureLevel name makes the read fail.
        /// </summary>
        private ST_DXFeatureLevel dXFeatureLevelField;
        
        /// <summary>
        /// False leaves DXFeatureLevel out of the output even if it holds a non-default value.
        /// </summary>
        private bool dXFeatureLevelFieldSpecified;

        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute(DataType="language")]
        public string Language {
            get {
                return this.languageField;
            }
            set {
                this.languageField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10")]
        public string Scale {
            get {
                return this.scaleField;
            }
            set {
                this.scaleField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlAttributeAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://schemas.microsoft.com/appx/manifest/uap/windows10")]
        public ST_DXFeatureLevel DXFeatureLevel {
            // Returns default(ST_DXFeatureLevel) when the attribute was absent. Check
            // DXFeatureLevelSpecified before trusting it.
            get {
                return this.dXFeatureLevelField;
            }
            set {
                this.dXFeatureLevelField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DXFeatureLevelSpecified {
            get {
                return this.dXFeatureLevelFieldSpecified;
            }
            set {
                this.dXFeatureLevelFieldSpecified = value;
            }
        }
    }
}
