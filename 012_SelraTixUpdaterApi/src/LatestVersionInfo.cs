/*
 * Carries over WCF the fields that LatestVersionInfoResolver extracts from the latest-version
 * metadata. When built by the resolver, Version, InstallerUrl and CheckSum are non-empty, and
 * InstallerUrl is an absolute https address. The other fields may be empty strings.
 */
using System.Runtime.Serialization;

namespace SelraTix.Updater.Api
{
    [DataContract]
    public class LatestVersionInfo
    {
        [DataMember]
        public string AppName { get; set; }
        
        [DataMember]
        public string Publisher { get; set; }
        
        [DataMember]
        public string PublisherUrl { get; set; }
        
        [DataMember]
        public string Version { get; set; }
        
        [DataMember]
        public string VersionUrl { get; set; }
        
        [DataMember]
        public string TncUrl { get; set; }
        
        [DataMember]
        public string Description { get; set; }
        
        [DataMember]
        public string InstallerUrl { get; set; }
        
        [DataMember]
        public string CheckSum { get; set; }
    }
}
