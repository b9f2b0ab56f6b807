/*
 * Holds a fixed set of endpoint addresses as read-only static instances; the private constructor
 * means these fields are the only instances, and callers pass one to GetNewestVersion.
 */
namespace SelraTix.Updates
{
    public class UpdateApi
    {
        private UpdateApi(string api)
        {
            Api = api;
        }

        public static readonly UpdateApi GetLatestVersionMP = new UpdateApi("https://updates.example/api/GetLatestVersion?code=YOUR_FUNCTION_KEY");

        public static readonly UpdateApi GetLatestVersionMRP = new UpdateApi("https://updates.example/api/GetLatestVersionMRP?code=YOUR_FUNCTION_KEY");

        public static readonly UpdateApi GetLatestVersionGALBERIO = new UpdateApi(
            "https://updates-dev.example/versions/latest?subscription-key=YOUR_SUBSCRIPTION_KEY");

        public string Api { get; }
    }
}
