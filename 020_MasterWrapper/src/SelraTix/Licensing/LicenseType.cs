/*
 * License term kind, serialized as the short codes P and S.
 */
using System.Runtime.Serialization;

namespace SelraTix.Licensing;

public enum LicenseType
{
    [EnumMember(Value = "P")]
    Perpetual,

    [EnumMember(Value = "S")]
    Subscription,
}
