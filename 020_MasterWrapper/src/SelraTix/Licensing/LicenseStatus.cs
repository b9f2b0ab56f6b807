/*
 * License check outcome; the values start at 1, so a default of 0 is neither.
 */
namespace SelraTix.Licensing;

public enum LicenseStatus
{
    VALID = 1,

    INVALID = 2
}
