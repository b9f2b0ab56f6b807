/*
 * Sends an Application Insights "Launch" event carrying the app name, version and license company,
 * email and type, but only when a remote endpoint answers with text that parses as true.
 * IsTelemetryEnabled makes the GET request; if that request throws, it starts
 * ShowInternetRequiredDialog. That dialog shows a message and ends the process when the license is
 * empty or is a trial. SendLaunchEvent is async void, so callers cannot await it, and any
 * exception inside it is swallowed.
 */
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Presentation;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;

namespace MasterWrapper.Base
{
    public static class TelemetryProvider
    {
        public static async void SendLaunchEvent(string appName, string appVersion)
        {
            try
            {
                var result =  await IsTelemetryEnabled(appName);

                var isEnabled = false;
                // isEnabled stays false when result is null (the request failed or returned a
                // non-success status) or is any text that isn't a boolean.
                bool.TryParse(result, out isEnabled);

                if (isEnabled)
                {
                    TelemetryConfiguration.Active.InstrumentationKey = "<instrumentation-key>";
                    var client = new TelemetryClient();

                    var telemetry = new EventTelemetry();
                    // A null license leaves company, email and type null through the
                    // null-conditional chain, and the fallbacks below turn each of them into
                    // "Free".
                    var license = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<LicenseValidationManager>().GetLicense();
                    var company = license?.Company;
                    var email = license?.Email;
                    var type = license?.Type.SafeToString();

                    if (type.IsEmpty())
                        type = "Free";

                    company = company.IsEmpty() ? "Free" : company;
                    email = email.IsEmpty() ? "Free" : email;

                    telemetry.Name = $"Launch";
                    telemetry.Properties["App"] = appName;
                    telemetry.Properties["Version"] = appVersion;
                    telemetry.Properties["Company"] = company;
                    telemetry.Properties["License Email"] = email;
                    telemetry.Properties["License Type"] = type;

                    client.TrackEvent(telemetry);
                    // Flush sends the buffered event now instead of waiting for the channel's next
                    // send.
                    client.Flush();
                }
            }
            catch
            {

            }

        }


        /// <summary>
        /// After the user dismisses either message, Exit(0) ends the process, so the second check
        /// runs only for a non-empty license. Any other license type returns without showing
        /// anything.
        /// </summary>
        public static async void ShowInternetRequiredDialog(string appName)
        {
            var license = DependencyManager.Find<LicenseValidationManager>().GetLicense();

            if (license.IsEmpty())
            {
                await WindowManager.ShowMessageAsync(string.Empty, $"{appName} requires an active internet connection. To use {appName} without an active internet connection, please purchase PRO version.");
                System.Environment.Exit(0);
            }

            if (license?.Type == LicenseTypes.Trial)
            {
                await WindowManager.ShowMessageAsync(string.Empty, $"{appName} requires an active internet connection. Trial version cannot be used offline. To use {appName} without an active internet connection, please purchase PRO version.");
                System.Environment.Exit(0);
            }

        }

        public static async Task<string> IsTelemetryEnabled(string appName)
        {
            using (var httpClient = new HttpClient())
            {
                //Since we are using older .net framework, we need these steps to avoid transport errors while reaching https endpoints
                //https://stackoverflow.com/questions/64255377/azure-function-https-request-using-powershell-cause-to-could-not-create-ssl-tls

                System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                try
                {
                    var postResult = await httpClient.GetAsync($@"https://telemetry.example/api/IsTelemetryEnabled?code=<function-key>");

                    if (postResult.IsSuccessStatusCode)
                        return await postResult.Content.ReadAsStringAsync();
                }
                catch
                {
                    // The call is not awaited because the method is async void, so execution falls
                    // through to return null while the dialog may still be open.
                    ShowInternetRequiredDialog(appName);
                }



                return null;
            }
        }
    }
}
