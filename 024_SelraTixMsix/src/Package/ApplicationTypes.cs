using System;
using System.Xml.Serialization;

namespace SelraTix.Msix.Package
{
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    public class CT_ApplicationsApplication
    {
        [XmlElement("VisualElements", typeof(CT_VisualElements), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
        [XmlElement("VisualElements", typeof(CT_VisualElements1), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
        public object VisualElementsChoice { get; set; }

        public CT_ApplicationExtensions Extensions { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Executable { get; set; }

        [XmlAttribute]
        public string EntryPoint { get; set; }

        [XmlAttribute("Parameters", Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
        public string Parameters1 { get; set; }

        [XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
        public ST_TrustLevel TrustLevel { get; set; }

        [XmlIgnore]
        public bool TrustLevelSpecified { get; set; }

        [XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
        public ST_RuntimeBehavior RuntimeBehavior { get; set; }

        [XmlIgnore]
        public bool RuntimeBehaviorSpecified { get; set; }
    }

    /// <summary>
    /// uap:VisualElements.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    public class CT_VisualElements
    {
        public CT_DefaultTile1 DefaultTile { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute]
        public string BackgroundColor { get; set; }

        [XmlAttribute]
        public string Square150x150Logo { get; set; }

        [XmlAttribute]
        public string Square44x44Logo { get; set; }

        [XmlAttribute]
        public ST_AppListEntry AppListEntry { get; set; }

        [XmlIgnore]
        public bool AppListEntrySpecified { get; set; }
    }

    /// <summary>
    /// uap3:VisualElements, which adds VisualGroup.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "CT_VisualElements", Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
    public class CT_VisualElements1 : CT_VisualElements
    {
        [XmlAttribute]
        public string VisualGroup { get; set; }
    }

    /// <summary>
    /// uap:ShowOn; the builder writes none.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    public class CT_DefaultTileShowOn
    {
    }

    /// <summary>
    /// uap:TileUpdate; the builder writes none.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    public class CT_TileUpdate
    {
    }

    /// <summary>
    /// uap5:MixedRealityModel; the builder writes none.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/5")]
    public class MixedRealityModel
    {
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    public class CT_ApplicationExtensions
    {
        [XmlElement("Extension", typeof(Extension), Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
        [XmlElement("Extension", typeof(Extension14), Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10/2")]
        [XmlElement("Extension", typeof(Extension8), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
        [XmlElement("Extension", typeof(Extension12), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
        [XmlElement("Extension", typeof(Extension18), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/5")]
        [XmlElement("Extension", typeof(Extension16), Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/4")]
        [XmlElement("Extension", typeof(Extension20), Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/6")]
        [XmlElement("Extension", typeof(Extension27), Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/7")]
        [XmlElement("Extension", typeof(Extension_Desktop9), Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/9")]
        public object[] Items { get; set; }
    }

    /// <summary>
    /// uap3:Extension: file type associations and protocols.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
    public class Extension8
    {
        [XmlElement("FileTypeAssociation", typeof(CT_FileTypeAssociation1))]
        [XmlElement("Protocol", typeof(CT_Protocol1))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType1 ItemElementName { get; set; }

        [XmlAttribute]
        public ST_ApplicationExtensionCategory_Uap3 Category { get; set; }
    }

    [Serializable]
    [XmlType(TypeName = "CT_Protocol", Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
    public class CT_Protocol1
    {
        [XmlElement(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
        public string Logo { get; set; }

        [XmlElement(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Parameters { get; set; }
    }

    /// <summary>
    /// uap:FileType, for example ".txt".
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    public class CT_FTASupportedFileTypesFileType
    {
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// uap10:FileType; the builder writes none.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
    public class FileType
    {
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/2")]
    public class SupportedVerbs
    {
        [XmlElement("Verb", typeof(CT_Verb1), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
        public object[] Items { get; set; }
    }

    /// <summary>
    /// uap3:Verb: the id, the command-line parameters and the displayed text.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "CT_Verb", Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
    public class CT_Verb1
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Parameters { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// The msixappcompat Logo of a file type association; the builder writes none.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/preview/windows10/msixappcompat")]
    public class Logo
    {
    }

    /// <summary>
    /// desktop7:Logo of a file type association; the builder writes none.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/7")]
    public class Logo1
    {
    }

    /// <summary>
    /// uap:Logo of a file type association: the package path of the image.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    public class Logo2
    {
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// uap4:Kind; the builder writes none.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
    public class KindMapKind
    {
    }

    /// <summary>
    /// uap4:Extension: shared fonts.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
    public class Extension12
    {
        [XmlElement("SharedFonts", typeof(CT_SharedFonts))]
        public object Item { get; set; }

        [XmlAttribute]
        public ST_ApplicationExtensionCategory_Uap4 Category { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
    public class CT_SharedFontsFont
    {
        [XmlAttribute]
        public string File { get; set; }
    }

    /// <summary>
    /// uap5:Extension: startup tasks.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/5")]
    public class Extension18
    {
        [XmlElement("StartupTask", typeof(CT_StartupTask1))]
        public object Item { get; set; }

        [XmlAttribute]
        public ST_ApplicationExtensionCategory_Uap5 Category { get; set; }

        [XmlAttribute]
        public string Executable { get; set; }

        [XmlAttribute]
        public string EntryPoint { get; set; }
    }

    [Serializable]
    [XmlType(TypeName = "CT_StartupTask", Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/5")]
    public class CT_StartupTask1
    {
        [XmlAttribute]
        public string TaskId { get; set; }

        [XmlAttribute]
        public bool Enabled { get; set; }

        [XmlIgnore]
        public bool EnabledSpecified { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// desktop4:Extension: File Explorer context menus.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/4")]
    public class Extension16
    {
        [XmlElement("FileExplorerContextMenus")]
        public CT_FileExplorerContextMenus Item { get; set; }

        [XmlAttribute]
        public ST_ApplicationExtensionCategory_Desktop4 Category { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/4")]
    public class CT_FileExplorerContextMenus
    {
        [XmlElement("ItemType", Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/5")]
        public ItemType[] ItemType1 { get; set; }
    }

    /// <summary>
    /// desktop5:ItemType: the verbs shown for one file type, directories or the directory background.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/5")]
    public class ItemType
    {
        [XmlElement("Verb")]
        public ItemTypeVerb[] Verb { get; set; }

        [XmlAttribute]
        public string Type { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/5")]
    public class ItemTypeVerb
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Clsid { get; set; }
    }

    /// <summary>
    /// desktop6:Extension: services.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/6")]
    public class Extension20
    {
        [XmlElement("Service", typeof(CT_Service))]
        public object Item { get; set; }

        [XmlAttribute]
        public ST_ExtensionCategory_Desktop6 Category { get; set; }

        [XmlAttribute]
        public string Executable { get; set; }

        [XmlAttribute]
        public string EntryPoint { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/6")]
    public class CT_Service
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public ST_StartupType StartupType { get; set; }

        [XmlAttribute]
        public ST_StartAccount1 StartAccount { get; set; }

        [XmlAttribute]
        public string Arguments { get; set; }
    }

    /// <summary>
    /// desktop7:Extension: shortcuts.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/7")]
    public class Extension27
    {
        [XmlElement("Shortcut", typeof(CT_Shortcut))]
        public object Item { get; set; }

        [XmlAttribute]
        public ST_ExtensionCategory_Desktop7 Category { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/7")]
    public class CT_Shortcut
    {
        [XmlAttribute]
        public string File { get; set; }

        [XmlAttribute]
        public string Icon { get; set; }

        [XmlAttribute]
        public string Arguments { get; set; }
    }

    /// <summary>
    /// desktop9:Extension: classic File Explorer context menu handlers.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/9")]
    public class Extension_Desktop9
    {
        [XmlElement("FileExplorerClassicContextMenuHandler", typeof(CT_FileExplorerClassicContextMenuHandler_Desktop9))]
        [XmlElement("FileExplorerClassicDragDropContextMenuHandler", typeof(CT_FileExplorerClassicDragDropContextMenuHandler_Desktop9))]
        public object Item { get; set; }

        [XmlAttribute]
        public ST_ExtensionCategory_Desktop9 Category { get; set; }
    }

    /// <summary>
    /// The handler list shared by both desktop9 context menu handler elements.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "CT_IContextMenuHandler", Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/9")]
    public abstract class CT_IContextMenuHandler_Desktop9
    {
        [XmlElement("ExtensionHandler")]
        public CT_ExtensionHandler_Desktop9[] Items { get; set; }
    }

    [Serializable]
    [XmlType(TypeName = "CT_FileExplorerClassicContextMenuHandler", Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/9")]
    public class CT_FileExplorerClassicContextMenuHandler_Desktop9 : CT_IContextMenuHandler_Desktop9
    {
    }

    [Serializable]
    [XmlType(TypeName = "CT_FileExplorerClassicDragDropContextMenuHandler", Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/9")]
    public class CT_FileExplorerClassicDragDropContextMenuHandler_Desktop9 : CT_IContextMenuHandler_Desktop9
    {
    }

    [Serializable]
    [XmlType(TypeName = "CT_ExtensionHandler", Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/9")]
    public class CT_ExtensionHandler_Desktop9
    {
        [XmlAttribute]
        public string Type { get; set; }

        [XmlAttribute]
        public string Clsid { get; set; }
    }

    /// <summary>
    /// desktop3:Device of an AutoPlay handler; the builder writes none.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "CT_Device", Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/3")]
    public class CT_Device2
    {
    }
}
