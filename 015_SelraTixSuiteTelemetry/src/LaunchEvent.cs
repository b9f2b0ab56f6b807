/*
 * Defines the suite event named "Launch", whose sending first tests the server connection.
 */
namespace SelraTix.Suite.Telemetry
{
    public class LaunchEvent : SelraTixSuiteEvent
    {
        public LaunchEvent(string appName, object license) : base("Launch", appName, license)
        {
        }
    }
}
