using System;
using System.Xml.Serialization;

namespace SelraTix.Msix.Package
{
    // Simple types of the AppxManifest schema. A member's name is the value written in the manifest
    // unless an XmlEnum attribute gives it; several members may stand for the same value. Only the
    // values the builder uses are listed, and for the simple types that the builder never writes, the
    // values of the schema that are known here (XmlSerializer needs at least one).

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    public enum ST_Architecture_v2
    {
        x86,
        x64,
        arm,
        arm64,
        neutral
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    public enum ST_AppListEntry
    {
        @default,
        none
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
    public enum ST_TrustLevel
    {
        mediumIL
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
    public enum ST_RuntimeBehavior
    {
        win32App
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/10")]
    public enum ST_Enforcement
    {
        enabled
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public enum ST_ExtensionCategory_Com
    {
        [XmlEnum("windows.comInterface")]
        interfaceMarshaling,
        [XmlEnum("windows.comServer")]
        exeServer,
        [XmlEnum("windows.comServer")]
        windows_comServer,
        [XmlEnum("windows.comServer")]
        windowsComServer
    }

    /// <summary>
    /// The registry threading models; Apartment and MainSTA are both written as STA.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public enum ST_ThreadingModelCom
    {
        STA,
        [XmlEnum("STA")]
        StaThreading,
        [XmlEnum("MTA")]
        MtaThreading,
        Both,
        [XmlEnum("STA")]
        MainStaThreading,
        [XmlEnum("Neutral")]
        NeutralThreading
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public enum ST_AspectTypeCom
    {
        content,
        thumbnail,
        icon,
        docPrint
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public enum ST_DataFormatDirectionCom
    {
        get,
        set,
        getAndSet
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
    public enum ST_ApplicationExtensionCategory_Uap3
    {
        [XmlEnum("windows.fileTypeAssociation")]
        windowsFileTypeAssociation,
        [XmlEnum("windows.protocol")]
        windows_protocol
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
    public enum ST_ApplicationExtensionCategory_Uap4
    {
        [XmlEnum("windows.sharedFonts")]
        windows_sharedFonts
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/5")]
    public enum ST_ApplicationExtensionCategory_Uap5
    {
        [XmlEnum("windows.startupTask")]
        windows_startupTask,
        [XmlEnum("windows.appExecutionAlias")]
        windowsAppExecutionAlias
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/4")]
    public enum ST_ApplicationExtensionCategory_Desktop4
    {
        [XmlEnum("windows.fileExplorerContextMenus")]
        windows_fileExplorerContextMenus
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/6")]
    public enum ST_ExtensionCategory_Desktop6
    {
        [XmlEnum("windows.service")]
        windows_service,
        [XmlEnum("windows.fullTrustProcess")]
        windowsFullTrustApplication
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/7")]
    public enum ST_ExtensionCategory_Desktop7
    {
        [XmlEnum("windows.shortcut")]
        desktop7Shortcut
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/9")]
    public enum ST_ExtensionCategory_Desktop9
    {
        [XmlEnum("windows.fileExplorerClassicContextMenuHandler")]
        windowsFileExplorerContextMenuHandler,
        [XmlEnum("windows.fileExplorerClassicDragDropContextMenuHandler")]
        windowsFileExplorerDragDropContextMenuHandler
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/6")]
    public enum ST_StartupType
    {
        auto,
        manual,
        disabled
    }

    [Serializable]
    [XmlType(TypeName = "ST_StartAccount", Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/6")]
    public enum ST_StartAccount1
    {
        localSystem,
        localService,
        networkService
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    public enum ST_Capability_Foundation
    {
        internetClient,
        internetClientServer,
        privateNetworkClientServer,
        allJoyn,
        codeGeneration
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/iot/windows10")]
    public enum ST_Capability_Iot
    {
        lowLevelDevices,
        systemManagement
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/mobile/windows10")]
    public enum ST_Capability_Mobile
    {
        recordedCallsFolder
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    public enum ST_Capability_Uap
    {
        removableStorage,
        chat,
        voipCall,
        objects3D,
        blockedChatMessages,
        phoneCall,
        userAccountInformation,
        sharedUserCertificates,
        enterpriseAuthentication,
        appointments,
        musicLibrary,
        videosLibrary,
        picturesLibrary,
        contacts
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/2")]
    public enum ST_Capability_Uap_2
    {
        spatialPerception,
        phoneCallHistoryPublic
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
    public enum ST_Capability_Uap_3
    {
        userNotificationListener,
        remoteSystem,
        backgroundMediaPlayback
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
    public enum ST_Capability_Uap_4
    {
        userDataTasks
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/6")]
    public enum ST_Capability_Uap_6
    {
        graphicsCapture
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/7")]
    public enum ST_Capability_Uap_7
    {
        globalMediaControl,
        gazeInput
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/11")]
    public enum ST_Capability_Uap_11
    {
        graphicsCaptureProgrammatic,
        graphicsCaptureWithoutBorder
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    public enum ST_DXFeatureLevel
    {
        dx9,
        dx10,
        dx11,
        dx12
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    public enum ST_DesiredView
    {
        @default,
        useLess,
        useHalf,
        useMore,
        useMinimum
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
    public enum ST_MultiSelectModel
    {
        Player,
        Single,
        Document
    }

    /// <summary>
    /// The builder never sets Launch (LaunchSpecified stays false), so no value of it is written.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/8")]
    public enum ST_Launch
    {
        @default
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/3")]
    public enum ST_Property
    {
        FullDetails,
        InfoTip,
        PreviewDetails,
        PreviewTitle
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    public enum ST_SupportedUsers
    {
        single,
        multiple
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/6")]
    public enum ST_VirtualizationState
    {
        enabled,
        disabled
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
    public enum ST_LoopbackAccessDirection
    {
        @in,
        @out
    }

    /// <summary>
    /// Names the element held by Extension8.Item.
    /// </summary>
    [Serializable]
    [XmlType(IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        [XmlEnum("http://schemas.microsoft.com/appx/manifest/uap/windows10/3:FileTypeAssociation")]
        ApplicationExtensionFileTypeAssociation,
        [XmlEnum("http://schemas.microsoft.com/appx/manifest/uap/windows10/3:Protocol")]
        Protocol
    }

    /// <summary>
    /// Names the elements held by CT_ComServer1.Items, in the order of its XmlElement attributes.
    /// </summary>
    [Serializable]
    [XmlType(IncludeInSchema = false)]
    public enum ItemsChoiceType1
    {
        [XmlEnum("http://schemas.microsoft.com/appx/manifest/com/windows10/3:ExeServer")]
        exeServer,
        [XmlEnum("http://schemas.microsoft.com/appx/manifest/com/windows10/3:ProgId")]
        progId,
        [XmlEnum("http://schemas.microsoft.com/appx/manifest/com/windows10/3:ServiceServer")]
        service,
        [XmlEnum("http://schemas.microsoft.com/appx/manifest/com/windows10/3:SurrogateServer")]
        surrogateServer,
        [XmlEnum("http://schemas.microsoft.com/appx/manifest/com/windows10/3:TreatAsClass")]
        treatAsClass,
        [XmlEnum("http://schemas.microsoft.com/appx/manifest/com/windows10:ExeServer")]
        exeServer1,
        [XmlEnum("http://schemas.microsoft.com/appx/manifest/com/windows10:ProgId")]
        progId1,
        [XmlEnum("http://schemas.microsoft.com/appx/manifest/com/windows10:SurrogateServer")]
        surrogateServer1,
        [XmlEnum("http://schemas.microsoft.com/appx/manifest/com/windows10:TreatAsClass")]
        treatAsClass1
    }
}
