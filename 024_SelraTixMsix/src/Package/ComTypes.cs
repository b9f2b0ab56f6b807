using System;
using System.Xml.Serialization;

namespace SelraTix.Msix.Package
{
    /// <summary>
    /// com:Extension, on the package (interface marshaling) or on an application (COM servers).
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public class Extension
    {
        [XmlElement("ComInterface", typeof(CT_ComInterface))]
        [XmlElement("ComServer", typeof(CT_ComServer))]
        public object Item { get; set; }

        [XmlAttribute]
        public ST_ExtensionCategory_Com Category { get; set; }
    }

    /// <summary>
    /// com2:Extension holding a com2:ComServer.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10/2")]
    public class Extension14
    {
        [XmlElement("ComServer")]
        public CT_ComServer1 Item { get; set; }

        [XmlAttribute]
        public ST_ExtensionCategory_Com Category { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public class CT_ComInterface
    {
        [XmlElement("ProxyStub")]
        public CT_ProxyStub1[] ProxyStub { get; set; }

        [XmlElement("Interface")]
        public CT_Interface1[] Interface { get; set; }

        [XmlElement("TypeLib")]
        public CT_TypeLib[] TypeLib { get; set; }
    }

    [Serializable]
    [XmlType(TypeName = "CT_Interface", Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public class CT_Interface1
    {
        public CT_TypeLibRef TypeLib { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string ProxyStubClsid { get; set; }

        [XmlAttribute]
        public bool UseUniversalMarshaler { get; set; }

        [XmlIgnore]
        public bool UseUniversalMarshalerSpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public class CT_TypeLibRef
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string VersionNumber { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public class CT_TypeLib
    {
        [XmlElement("Version")]
        public CT_TypeLibVersion[] Version { get; set; }

        [XmlAttribute]
        public string Id { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public class CT_TypeLibVersion
    {
        public CT_TypeLibPath Win32Path { get; set; }

        public CT_TypeLibPath Win64Path { get; set; }

        [XmlAttribute]
        public string VersionNumber { get; set; }

        [XmlAttribute]
        public string LocaleId { get; set; }

        [XmlAttribute]
        public string LibraryFlag { get; set; }

        [XmlAttribute]
        public string HelpDirectory { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public class CT_TypeLibPath
    {
        [XmlAttribute]
        public string Path { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public class CT_ComServer
    {
        [XmlElement("ExeServer")]
        public CT_ExeServer[] ExeServer { get; set; }

        [XmlElement("SurrogateServer")]
        public CT_SurrogateServer[] SurrogateServer { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public class CT_SurrogateServer
    {
        [XmlElement("Class")]
        public CT_SurrogateClass[] Class { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public class CT_SurrogateClass : CT_OutOfProcClass
    {
        [XmlAttribute]
        public string Path { get; set; }

        [XmlAttribute]
        public ST_ThreadingModelCom ThreadingModel { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10/3")]
    public class CT_ServiceServer
    {
        [XmlElement("Class")]
        public CT_ExeServerClass[] Class { get; set; }

        [XmlAttribute]
        public string ServiceName { get; set; }
    }

    /// <summary>
    /// com:ProgId; the builder writes none.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10")]
    public class CT_ProgId
    {
    }

    /// <summary>
    /// com2:ProxyStubDll; the builder writes none.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10/2")]
    public class CT_ProxyStubDll
    {
    }
}
