using System;
using System.Xml.Serialization;

namespace SelraTix.Msix.Package
{
    /// <summary>
    /// The root of AppxManifest.xml. Child elements are written in the order of the properties.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    [XmlRoot(Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10", IsNullable = false)]
    public class Package
    {
        public CT_Identity Identity { get; set; }

        public CT_Properties Properties { get; set; }

        public CT_Dependencies Dependencies { get; set; }

        [XmlArrayItem("Resource", IsNullable = false)]
        public CT_ResourcesResource[] Resources { get; set; }

        [XmlArrayItem("Application", IsNullable = false)]
        public CT_ApplicationsApplication[] Applications { get; set; }

        public CT_Capabilities Capabilities { get; set; }

        [XmlArrayItem("Extension", typeof(Extension), Namespace = "http://schemas.microsoft.com/appx/manifest/com/windows10", IsNullable = false)]
        public object[] Extensions { get; set; }

        /// <summary>
        /// Space-separated prefixes of the namespaces an older Windows may ignore.
        /// </summary>
        [XmlAttribute]
        public string IgnorableNamespaces { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    public class CT_Identity
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Publisher { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public ST_Architecture_v2 ProcessorArchitecture { get; set; }

        [XmlIgnore]
        public bool ProcessorArchitectureSpecified { get; set; }
    }

    /// <summary>
    /// Capabilities: the general ones first, then the restricted ones, then the device ones.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    public class CT_Capabilities
    {
        [XmlElement("Capability", typeof(CT_CapabilitiesCapabilityChoiceCapability))]
        [XmlElement("Capability", typeof(Capability), Namespace = "http://schemas.microsoft.com/appx/manifest/iot/windows10")]
        [XmlElement("Capability", typeof(Capability1), Namespace = "http://schemas.microsoft.com/appx/manifest/mobile/windows10")]
        [XmlElement("Capability", typeof(Capability3), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
        [XmlElement("Capability", typeof(Capability4), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/2")]
        [XmlElement("Capability", typeof(Capability5), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
        [XmlElement("Capability", typeof(Capability7), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
        [XmlElement("Capability", typeof(Capability8), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/6")]
        [XmlElement("Capability", typeof(Capability9), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/7")]
        [XmlElement("Capability", typeof(Capability10), Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/11")]
        public object[] CapabilityChoice { get; set; }

        [XmlElement("Capability", typeof(Capability2), Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities")]
        public object[] CustomCapabilityChoice { get; set; }

        [XmlElement("DeviceCapability")]
        public CT_DeviceCapability[] DeviceCapability { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    public class CT_CapabilitiesCapabilityChoiceCapability
    {
        [XmlAttribute]
        public ST_Capability_Foundation Name { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/iot/windows10")]
    public class Capability
    {
        [XmlAttribute]
        public ST_Capability_Iot Name { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/mobile/windows10")]
    public class Capability1
    {
        [XmlAttribute]
        public ST_Capability_Mobile Name { get; set; }
    }

    /// <summary>
    /// rescap:Capability, named by a plain string (runFullTrust, allowElevation...).
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities")]
    public class Capability2
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10")]
    public class Capability3
    {
        [XmlAttribute]
        public ST_Capability_Uap Name { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/2")]
    public class Capability4
    {
        [XmlAttribute]
        public ST_Capability_Uap_2 Name { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3")]
    public class Capability5
    {
        [XmlAttribute]
        public ST_Capability_Uap_3 Name { get; set; }
    }

    /// <summary>
    /// The capability offlineMapsManagement is mapped to; it has no name type, so the builder never
    /// adds it (MsixHelpers.TryGetCapability).
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
    public class Capability6
    {
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/6")]
    public class Capability8
    {
        [XmlAttribute]
        public ST_Capability_Uap_6 Name { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/7")]
    public class Capability9
    {
        [XmlAttribute]
        public ST_Capability_Uap_7 Name { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/11")]
    public class Capability10
    {
        [XmlAttribute]
        public ST_Capability_Uap_11 Name { get; set; }
    }

    /// <summary>
    /// DeviceCapability, with the devices and functions it is limited to.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    public class CT_DeviceCapability
    {
        [XmlElement("Device")]
        public CT_Device[] Device { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    public class CT_Device
    {
        [XmlElement("Function")]
        public CT_DeviceFunction[] Function { get; set; }

        [XmlAttribute]
        public string Id { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10")]
    public class CT_DeviceFunction
    {
        [XmlAttribute]
        public string Type { get; set; }
    }
}
