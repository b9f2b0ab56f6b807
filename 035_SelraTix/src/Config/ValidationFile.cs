/*
 * Holds a selectable named file path, serialized as a data contract. It is stored in the
 * DefaultCubPaths setting and registered with the settings base constructor.
 */
using System.IO;

namespace SelraTix.Config
{
    [System.Runtime.Serialization.DataContract]
    public class ValidationFile
    {
        [System.Runtime.Serialization.DataMember]
        public bool IsSelected { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Path { get; set; }
    }
}
