/*
 * None is the first member, so an unset value reads as None.
 */
namespace SelraTix.Updater.Api
{
    public enum UpdateProgressResponse
    {
        None,
        PrimaryAction,
        SecondaryAction,
        Cancel,
        Continue
    }
}
