/*
 * License states numbered from one; a default zero matches none of them.
 */
namespace SelraTix.GalbeRio.Licensing
{
    public enum LicenseStatus
    {
        VALID = 1,

        INVALID = 2,

        INACTIVE = 3,

        EXPIRED = 4
    }
}
