/*
 * The answers HandleProgress can return for each progress report it receives.
 */
namespace SelraTix.Updater.Api
{
    public enum UpdateProgressResult
    {
        Success,
        Retry,
        Cancel
    }
}
