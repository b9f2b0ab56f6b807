using ProtoBuf;

namespace SelraTix.Licensing
{
    /// <summary>
    /// The licence file on disk (protobuf): the key as entered and the email it was activated with.
    /// </summary>
    [ProtoContract]
    public class LicenseFile
    {
        [ProtoMember(1)]
        public string? LicenseKey { get; set; }

        [ProtoMember(2)]
        public string? Email { get; set; }
    }
}
