using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SelraTix.Msix.Package
{
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/3")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_Content
    {

        private string contentEventField;

        private string verbField;

        private string dropTargetHandlerField;

        private string parametersField;

        [XmlAttribute()]
        public string ContentEvent
        {
            get
            {
                return this.contentEventField;
            }
            set
            {
                this.contentEventField = value;
            }
        }

        [XmlAttribute()]
        public string Verb
        {
            get
            {
                return this.verbField;
            }
            set
            {
                this.verbField = value;
            }
        }

        [XmlAttribute()]
        public string DropTargetHandler
        {
            get
            {
                return this.dropTargetHandlerField;
            }
            set
            {
                this.dropTargetHandlerField = value;
            }
        }

        [XmlAttribute()]
        public string Parameters
        {
            get
            {
                return this.parametersField;
            }
            set
            {
                this.parametersField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/3")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_AutoPlayHandler
    {

        private CT_AutoPlayHandlerInvokeAction[] invokeActionField;

        [XmlElement("InvokeAction")]
        public CT_AutoPlayHandlerInvokeAction[] InvokeAction
        {
            get
            {
                return this.invokeActionField;
            }
            set
            {
                this.invokeActionField = value;
            }
        }
    }

    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/3")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_AutoPlayHandlerInvokeAction
    {

        private object[] itemsField;

        private string actionDisplayNameField;

        private string providerDisplayNameField;

        private string defaultIconField;

        [XmlElement("Content", typeof(CT_Content))]
        [XmlElement("Device", typeof(CT_Device2))]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        [XmlAttribute()]
        public string ActionDisplayName
        {
            get
            {
                return this.actionDisplayNameField;
            }
            set
            {
                this.actionDisplayNameField = value;
            }
        }

        [XmlAttribute()]
        public string ProviderDisplayName
        {
            get
            {
                return this.providerDisplayNameField;
            }
            set
            {
                this.providerDisplayNameField = value;
            }
        }

        [XmlAttribute()]
        public string DefaultIcon
        {
            get
            {
                return this.defaultIconField;
            }
            set
            {
                this.defaultIconField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/3")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_CloudFilesHandler
    {

        private string clsidField;

        [XmlAttribute()]
        public string Clsid
        {
            get
            {
                return this.clsidField;
            }
            set
            {
                this.clsidField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/3")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_CloudFiles
    {

        private CT_CloudFilesHandler customStateHandlerField;

        private CT_CloudFilesHandler thumbnailProviderHandlerField;

        private CT_CloudFilesHandler extendedPropertyHandlerField;

        private CT_CloudFilesHandler bannersHandlerField;

        private ContentUriSource contentUriSourceField;

        private CT_CloudFilesContextMenusVerb[] cloudFilesContextMenusField;

        private DesktopIconOverlayHandlersDesktopIconOverlayHandler[] desktopIconOverlayHandlersField;

        private string iconResourceField;

        public CT_CloudFilesHandler CustomStateHandler
        {
            get
            {
                return this.customStateHandlerField;
            }
            set
            {
                this.customStateHandlerField = value;
            }
        }

        public CT_CloudFilesHandler ThumbnailProviderHandler
        {
            get
            {
                return this.thumbnailProviderHandlerField;
            }
            set
            {
                this.thumbnailProviderHandlerField = value;
            }
        }

        public CT_CloudFilesHandler ExtendedPropertyHandler
        {
            get
            {
                return this.extendedPropertyHandlerField;
            }
            set
            {
                this.extendedPropertyHandlerField = value;
            }
        }

        public CT_CloudFilesHandler BannersHandler
        {
            get
            {
                return this.bannersHandlerField;
            }
            set
            {
                this.bannersHandlerField = value;
            }
        }

        [XmlElement(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/4")]
        public ContentUriSource ContentUriSource
        {
            get
            {
                return this.contentUriSourceField;
            }
            set
            {
                this.contentUriSourceField = value;
            }
        }

        [XmlArrayItem("Verb", IsNullable = false)]
        public CT_CloudFilesContextMenusVerb[] CloudFilesContextMenus
        {
            get
            {
                return this.cloudFilesContextMenusField;
            }
            set
            {
                this.cloudFilesContextMenusField = value;
            }
        }

        [XmlArray(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/4")]
        [XmlArrayItem("DesktopIconOverlayHandler", IsNullable = false)]
        public DesktopIconOverlayHandlersDesktopIconOverlayHandler[] DesktopIconOverlayHandlers
        {
            get
            {
                return this.desktopIconOverlayHandlersField;
            }
            set
            {
                this.desktopIconOverlayHandlersField = value;
            }
        }

        [XmlAttribute()]
        public string IconResource
        {
            get
            {
                return this.iconResourceField;
            }
            set
            {
                this.iconResourceField = value;
            }
        }
    }

    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/4")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [XmlRoot(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/4", IsNullable = false)]
    public class ContentUriSource
    {

        private string clsidField;

        [XmlAttribute()]
        public string Clsid
        {
            get
            {
                return this.clsidField;
            }
            set
            {
                this.clsidField = value;
            }
        }
    }

    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/3")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_CloudFilesContextMenusVerb
    {

        private string idField;

        private string clsidField;

        [XmlAttribute()]
        public string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [XmlAttribute()]
        public string Clsid
        {
            get
            {
                return this.clsidField;
            }
            set
            {
                this.clsidField = value;
            }
        }
    }

    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/4")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class DesktopIconOverlayHandlersDesktopIconOverlayHandler
    {

        private string clsidField;

        [XmlAttribute()]
        public string Clsid
        {
            get
            {
                return this.clsidField;
            }
            set
            {
                this.clsidField = value;
            }
        }
    }

    [XmlType(TypeName = "CT_ComServer", Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10/2")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_ComServer1
    {

        private object[] itemsField;

        private ItemsChoiceType1[] itemsElementNameField;

        [XmlElement("ExeServer", typeof(CT_ExeServer), Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10/3")]
        [XmlElement("ProgId", typeof(CT_ProgId), Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10/3")]
        [XmlElement("ServiceServer", typeof(CT_ServiceServer), Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10/3")]
        [XmlElement("SurrogateServer", typeof(CT_SurrogateServer), Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10/3")]
        [XmlElement("TreatAsClass", typeof(CT_TreatAsClass), Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10/3")]
        [XmlElement("ExeServer", typeof(CT_ExeServer), Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
        [XmlElement("ProgId", typeof(CT_ProgId), Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
        [XmlElement("SurrogateServer", typeof(CT_SurrogateServer), Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
        [XmlElement("TreatAsClass", typeof(CT_TreatAsClass), Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        [XmlElement("ItemsElementName")]
        [XmlIgnore()]
        public ItemsChoiceType1[] ItemsElementName
        {
            get
            {
                return this.itemsElementNameField;
            }
            set
            {
                this.itemsElementNameField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [XmlRoot("ExeServer", Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10", IsNullable = false)]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_ExeServer
    {

        private CT_ExeServerClass[] classField;

        private string executableField;

        private string argumentsField;

        private string displayNameField;

        private string launchAndActivationPermissionField;

        [XmlElement("Class")]
        public CT_ExeServerClass[] Class
        {
            get
            {
                return this.classField;
            }
            set
            {
                this.classField = value;
            }
        }

        [XmlAttribute()]
        public string Executable
        {
            get
            {
                return this.executableField;
            }
            set
            {
                this.executableField = value;
            }
        }

        [XmlAttribute()]
        public string Arguments
        {
            get
            {
                return this.argumentsField;
            }
            set
            {
                this.argumentsField = value;
            }
        }

        [XmlAttribute()]
        public string DisplayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
            }
        }

        [XmlAttribute()]
        public string LaunchAndActivationPermission
        {
            get
            {
                return this.launchAndActivationPermissionField;
            }
            set
            {
                this.launchAndActivationPermissionField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_ExeServerClass : CT_OutOfProcClass
    {
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [XmlInclude(typeof(CT_SurrogateClass))]
    [XmlInclude(typeof(CT_ExeServerClass))]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_OutOfProcClass : CT_Class
    {

        private CT_ImplementedCategory[] implementedCategoriesField;

        private CT_Conversion conversionField;

        private CT_DataFormats dataFormatsField;

        private CT_MiscStatus miscStatusField;

        private CT_ComVerb[] verbsField;

        private CT_DefaultIcon defaultIconField;

        private CT_ToolboxBitmap toolboxBitmap32Field;

        private bool enableOleDefaultHandlerField;

        private bool enableOleDefaultHandlerFieldSpecified;

        private string progIdField;

        private string versionIndependentProgIdField;

        private string autoConvertToField;

        private bool insertableObjectField;

        private bool insertableObjectFieldSpecified;

        private string shortDisplayNameField;

        [XmlArrayItem("ImplementedCategory", IsNullable = false)]
        public CT_ImplementedCategory[] ImplementedCategories
        {
            get
            {
                return this.implementedCategoriesField;
            }
            set
            {
                this.implementedCategoriesField = value;
            }
        }

        public CT_Conversion Conversion
        {
            get
            {
                return this.conversionField;
            }
            set
            {
                this.conversionField = value;
            }
        }

        public CT_DataFormats DataFormats
        {
            get
            {
                return this.dataFormatsField;
            }
            set
            {
                this.dataFormatsField = value;
            }
        }

        public CT_MiscStatus MiscStatus
        {
            get
            {
                return this.miscStatusField;
            }
            set
            {
                this.miscStatusField = value;
            }
        }

        [XmlArrayItem("Verb", IsNullable = false)]
        public CT_ComVerb[] Verbs
        {
            get
            {
                return this.verbsField;
            }
            set
            {
                this.verbsField = value;
            }
        }

        public CT_DefaultIcon DefaultIcon
        {
            get
            {
                return this.defaultIconField;
            }
            set
            {
                this.defaultIconField = value;
            }
        }

        public CT_ToolboxBitmap ToolboxBitmap32
        {
            get
            {
                return this.toolboxBitmap32Field;
            }
            set
            {
                this.toolboxBitmap32Field = value;
            }
        }

        [XmlAttribute()]
        public bool EnableOleDefaultHandler
        {
            get
            {
                return this.enableOleDefaultHandlerField;
            }
            set
            {
                this.enableOleDefaultHandlerField = value;
            }
        }

        [XmlIgnore()]
        public bool EnableOleDefaultHandlerSpecified
        {
            get
            {
                return this.enableOleDefaultHandlerFieldSpecified;
            }
            set
            {
                this.enableOleDefaultHandlerFieldSpecified = value;
            }
        }

        [XmlAttribute()]
        public string ProgId
        {
            get
            {
                return this.progIdField;
            }
            set
            {
                this.progIdField = value;
            }
        }

        [XmlAttribute()]
        public string VersionIndependentProgId
        {
            get
            {
                return this.versionIndependentProgIdField;
            }
            set
            {
                this.versionIndependentProgIdField = value;
            }
        }

        [XmlAttribute()]
        public string AutoConvertTo
        {
            get
            {
                return this.autoConvertToField;
            }
            set
            {
                this.autoConvertToField = value;
            }
        }

        [XmlAttribute()]
        public bool InsertableObject
        {
            get
            {
                return this.insertableObjectField;
            }
            set
            {
                this.insertableObjectField = value;
            }
        }

        [XmlIgnore()]
        public bool InsertableObjectSpecified
        {
            get
            {
                return this.insertableObjectFieldSpecified;
            }
            set
            {
                this.insertableObjectFieldSpecified = value;
            }
        }

        [XmlAttribute()]
        public string ShortDisplayName
        {
            get
            {
                return this.shortDisplayNameField;
            }
            set
            {
                this.shortDisplayNameField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_ImplementedCategory
    {

        private string idField;

        [XmlAttribute()]
        public string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_Conversion
    {

        private CT_ConversionFormat[] readableField;

        private CT_ConversionFormat[] readWritableField;

        [XmlArrayItem("Format", IsNullable = false)]
        public CT_ConversionFormat[] Readable
        {
            get
            {
                return this.readableField;
            }
            set
            {
                this.readableField = value;
            }
        }

        [XmlArrayItem("Format", IsNullable = false)]
        public CT_ConversionFormat[] ReadWritable
        {
            get
            {
                return this.readWritableField;
            }
            set
            {
                this.readWritableField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_ConversionFormat
    {

        private string formatNameField;

        private string standardFormatField;

        [XmlAttribute()]
        public string FormatName
        {
            get
            {
                return this.formatNameField;
            }
            set
            {
                this.formatNameField = value;
            }
        }

        [XmlAttribute()]
        public string StandardFormat
        {
            get
            {
                return this.standardFormatField;
            }
            set
            {
                this.standardFormatField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_DataFormats
    {

        private CT_DataFormat[] dataFormatField;

        private string defaultFormatNameField;

        private string defaultStandardFormatField;

        [XmlElement("DataFormat")]
        public CT_DataFormat[] DataFormat
        {
            get
            {
                return this.dataFormatField;
            }
            set
            {
                this.dataFormatField = value;
            }
        }

        [XmlAttribute()]
        public string DefaultFormatName
        {
            get
            {
                return this.defaultFormatNameField;
            }
            set
            {
                this.defaultFormatNameField = value;
            }
        }

        [XmlAttribute()]
        public string DefaultStandardFormat
        {
            get
            {
                return this.defaultStandardFormatField;
            }
            set
            {
                this.defaultStandardFormatField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_DataFormat
    {

        private string formatNameField;

        private string standardFormatField;

        private int aspectFlagField;

        private int mediumFlagField;

        private ST_DataFormatDirectionCom directionField;

        [XmlAttribute()]
        public string FormatName
        {
            get
            {
                return this.formatNameField;
            }
            set
            {
                this.formatNameField = value;
            }
        }

        [XmlAttribute()]
        public string StandardFormat
        {
            get
            {
                return this.standardFormatField;
            }
            set
            {
                this.standardFormatField = value;
            }
        }

        [XmlAttribute()]
        public int AspectFlag
        {
            get
            {
                return this.aspectFlagField;
            }
            set
            {
                this.aspectFlagField = value;
            }
        }

        [XmlAttribute()]
        public int MediumFlag
        {
            get
            {
                return this.mediumFlagField;
            }
            set
            {
                this.mediumFlagField = value;
            }
        }

        [XmlAttribute()]
        public ST_DataFormatDirectionCom Direction
        {
            get
            {
                return this.directionField;
            }
            set
            {
                this.directionField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_MiscStatus
    {

        private CT_Aspect[] aspectField;

        private int oleMiscFlagField;

        [XmlElement("Aspect")]
        public CT_Aspect[] Aspect
        {
            get
            {
                return this.aspectField;
            }
            set
            {
                this.aspectField = value;
            }
        }

        [XmlAttribute()]
        public int OleMiscFlag
        {
            get
            {
                return this.oleMiscFlagField;
            }
            set
            {
                this.oleMiscFlagField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_Aspect
    {

        private ST_AspectTypeCom typeField;

        private int oleMiscFlagField;

        [XmlAttribute()]
        public ST_AspectTypeCom Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [XmlAttribute()]
        public int OleMiscFlag
        {
            get
            {
                return this.oleMiscFlagField;
            }
            set
            {
                this.oleMiscFlagField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_ComVerb
    {

        private int idField;

        private string displayNameField;

        private int appendMenuFlagField;

        private int oleVerbFlagField;

        [XmlAttribute()]
        public int Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [XmlAttribute()]
        public string DisplayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
            }
        }

        [XmlAttribute()]
        public int AppendMenuFlag
        {
            get
            {
                return this.appendMenuFlagField;
            }
            set
            {
                this.appendMenuFlagField = value;
            }
        }

        [XmlAttribute()]
        public int OleVerbFlag
        {
            get
            {
                return this.oleVerbFlagField;
            }
            set
            {
                this.oleVerbFlagField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_DefaultIcon
    {

        private string pathField;

        private int resourceIndexField;

        private bool resourceIndexFieldSpecified;

        [XmlAttribute()]
        public string Path
        {
            get
            {
                return this.pathField;
            }
            set
            {
                this.pathField = value;
            }
        }

        [XmlAttribute()]
        public int ResourceIndex
        {
            get
            {
                return this.resourceIndexField;
            }
            set
            {
                this.resourceIndexField = value;
            }
        }

        [XmlIgnore()]
        public bool ResourceIndexSpecified
        {
            get
            {
                return this.resourceIndexFieldSpecified;
            }
            set
            {
                this.resourceIndexFieldSpecified = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_ToolboxBitmap
    {

        private string pathField;

        private string resourceIdField;

        [XmlAttribute()]
        public string Path
        {
            get
            {
                return this.pathField;
            }
            set
            {
                this.pathField = value;
            }
        }

        [XmlAttribute(DataType = "positiveInteger")]
        public string ResourceId
        {
            get
            {
                return this.resourceIdField;
            }
            set
            {
                this.resourceIdField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [XmlInclude(typeof(CT_TreatAsClass))]
    [XmlInclude(typeof(CT_ProxyStub1))]
    [XmlInclude(typeof(CT_OutOfProcClass))]
    [XmlInclude(typeof(CT_SurrogateClass))]
    [XmlInclude(typeof(CT_ExeServerClass))]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_Class
    {

        private string idField;

        private string displayNameField;

        [XmlAttribute()]
        public string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [XmlAttribute()]
        public string DisplayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
            }
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [XmlRoot("TreatAsClass", Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10", IsNullable = false)]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_TreatAsClass : CT_Class
    {

        private string treatAsField;

        private string autoConvertToField;

        [XmlAttribute()]
        public string TreatAs
        {
            get
            {
                return this.treatAsField;
            }
            set
            {
                this.treatAsField = value;
            }
        }

        [XmlAttribute()]
        public string AutoConvertTo
        {
            get
            {
                return this.autoConvertToField;
            }
            set
            {
                this.autoConvertToField = value;
            }
        }
    }

    [XmlType(TypeName = "CT_ProxyStub", Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    [XmlRoot("ProxyStub", Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10", IsNullable = false)]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    public class CT_ProxyStub1 : CT_Class
    {

        private CT_ProxyStubDll[] proxyStubDllField;

        private string pathField;

        [XmlElement("ProxyStubDll", Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10/2")]
        public CT_ProxyStubDll[] ProxyStubDll
        {
            get
            {
                return this.proxyStubDllField;
            }
            set
            {
                this.proxyStubDllField = value;
            }
        }

        [XmlAttribute()]
        public string Path
        {
            get
            {
                return this.pathField;
            }
            set
            {
                this.pathField = value;
            }
        }
    }
}
