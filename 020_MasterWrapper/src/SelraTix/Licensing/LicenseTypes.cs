/*
 * The three license kinds; the manager displays Standard as "Per User".
 */
namespace SelraTix.Licensing
{
    public enum LicenseTypes
    {
        Standard,
        Trial,
        Floating
    }
}
