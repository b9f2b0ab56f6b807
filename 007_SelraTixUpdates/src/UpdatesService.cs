/*
 * Checks remote endpoints for the newest version and decides whether to prompt the user to update.
 * CheckForUpdatesAndNotify fetches the version and the download URL, then compares them with the
 * running version and with the date and version last recorded in UpdatesSettings. It shows the
 * chosen dialog through IUpdatesNotificationManager. When the user downloads or asks to be
 * reminded, the date and version are written back and saved, which throttles later automatic
 * checks. Manual checks also report failure or being up to date, while automatic checks show only
 * the new-version prompt.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using SelraTix.Commons;

namespace SelraTix.Updates
{
    public class UpdatesService
    {
        private readonly IUpdatesNotificationManager _updatesNotificationManager;
        private readonly UpdatesSettings _updatesSettings;

        /// <summary>
        /// Days an automatic check waits after the last Download or Remind answer before prompting
        /// again; the same number appears in the Remind button text.
        /// </summary>
        private const int RemindDays = 7;

        /// <summary>
        /// Leaves both collaborators unset, so only GetNewestVersion and GetUpdateUrl are usable on
        /// an instance built this way.
        /// </summary>
        public UpdatesService()
        {
        }

        public UpdatesService(IUpdatesNotificationManager updatesNotificationManager, UpdatesSettings updatesSettings)
        {
            _updatesNotificationManager = updatesNotificationManager;
            _updatesSettings = updatesSettings;
        }

        public async Task CheckForUpdatesAndNotify(string appName, Version appVersion, bool isManualCheck)
        {
            try
            {
                // The two requests run one after the other; a failed status gives null, while a
                // malformed version body throws and lands in the catch below.
                var versionOnRemote = await GetNewestVersion(UpdateApi.GetLatestVersionMP);
                var updateUrl = await GetUpdateUrl();

                if (updateUrl.IsEmpty() || versionOnRemote == null)
                {
                    if (isManualCheck)
                        await _updatesNotificationManager.ShowUnableToCheckForUpdatesDialog(
                            "Unable to check for updates. Please check Your internet connection.", "Ok");
                }
                else
                {
                    var showUpdatesWindow = false;

                    // A missing date becomes MinValue, which is never later than the remind
                    // cutoff, so the first automatic check can prompt.
                    var lastUpdateShownDate = _updatesSettings.LastUpdateShownDate ?? DateTime.MinValue;

                    // An unset or unparsable stored version yields null, which in the
                    // suppressed-window branch blocks automatic prompts altogether.
                    var isVersionParsed = Version.TryParse(_updatesSettings.LastUpdateVersionShown, out var parsedVersion);

                    var lastUpdateVersionShown =
                        isVersionParsed ? parsedVersion : null;

                    // With the window suppressed, automatic checks prompt only for a version newer
                    // than the last one shown: remote 2.1, app 2.0 and last shown 2.0 prompts, but
                    // last shown 2.1 does not. Otherwise the remind interval decides: a Remind
                    // answer 8 days ago is earlier than now minus 7 days, so the prompt returns.
                    if (_updatesSettings.DoNotShowUpdateWindow)
                        showUpdatesWindow = versionOnRemote.CompareTo(appVersion) > 0 &&
                                            (isManualCheck || (lastUpdateVersionShown != null &&
                                                               versionOnRemote.CompareTo(lastUpdateVersionShown) > 0));
                    else
                        showUpdatesWindow = versionOnRemote.CompareTo(appVersion) > 0 &&
                                             (DateTime.Compare(lastUpdateShownDate, DateTime.Now.AddDays(-RemindDays)) <= 0
                                             || isManualCheck);

                    if (showUpdatesWindow)
                    {
                        var updateResult = await _updatesNotificationManager.ShowNewVersionAvailableDialog(
                            $"New version {versionOnRemote} is available. Would you like to download it?",
                            "Download", $"Remind in {RemindDays} days");

                        if (updateResult == NewVersionAvailableNotificationResult.Download)
                        {
                            // The URL body may arrive quoted or padded; TryGetWebUri strips both
                            // and accepts only absolute http or https addresses, and the throw
                            // lands in the catch.
                            if (!TryGetWebUri(updateUrl, out var downloadUri))
                                throw new InvalidOperationException("Invalid update URL.");

                            // Shell execution hands the address to the system's default handler
                            // for it.
                            var processInfo = new ProcessStartInfo
                            {
                                FileName = downloadUri.AbsoluteUri,
                                UseShellExecute = true
                            };

                            // The returned handle is disposed straight away; a using block also
                            // accepts a null result.
                            using (Process.Start(processInfo))
                            {
                            }
                        }

                        // A Canceled answer saves nothing, so the same version can prompt again on
                        // the next check.
                        if (updateResult == NewVersionAvailableNotificationResult.Download ||
                            updateResult == NewVersionAvailableNotificationResult.Remind)
                        {
                            _updatesSettings.LastUpdateShownDate = DateTime.Now;
                            // The version string stored here is what the suppressed-window branch
                            // later compares against.
                            _updatesSettings.LastUpdateVersionShown = versionOnRemote.SafeToString();

                            _updatesSettings.Save();
                        }
                    }
                    else if (isManualCheck)
                    {
                        await _updatesNotificationManager.ShowYouAreOnLatestVersionDialog(
                            "You're on the latest version of " + appName + ".", "Ok");
                    }
                }
            }
            catch
            {
                // Any exception raised in the try block ends here; automatic checks drop it
                // silently.
                if (isManualCheck)
                    await _updatesNotificationManager.ShowUnableToCheckForUpdatesDialog(
                        "Unable to check for updates. Please check Your internet connection.", "Ok");
            }
        }

        public async Task<Version> GetNewestVersion(UpdateApi updateApi)
        {
            using (var client = new HttpClient())
            {
                // Adds TLS 1.1 and 1.2 to the process-wide protocol set without removing others,
                // so it affects every later connection in the process.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var response = await client.GetAsync(updateApi.Api);
                if (response.IsSuccessStatusCode)
                {
                    // The body is read as a version string, possibly in JSON quotes: "1.2.3"
                    // becomes 1.2.3, and a malformed body makes the Version constructor throw.
                    return new Version((await response.Content.ReadAsStringAsync()).Trim('"'));
                }
            }

            // A non-success status returns null, which the caller treats like an empty URL.
            return null;
        }

        private static bool TryGetWebUri(string url, out Uri uri)
        {
            uri = null;
            if (url == null)
                return false;

            // Whitespace is trimmed before quotes, so a body like a quoted URL with a trailing
            // newline still parses.
            return Uri.TryCreate(url.Trim().Trim('"'), UriKind.Absolute, out uri) &&
                   (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp);
        }

        public async Task<string> GetUpdateUrl()
        {
            using (var client = new HttpClient())
            {
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var response = await client.GetAsync(
                    "https://updates.example/api/GetUpdateURL?code=YOUR_FUNCTION_KEY");
                // Returns the raw body, quotes and whitespace included; TryGetWebUri cleans it
                // before use.
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
            }
        }
    }

    /// <summary>
    /// Answers from the new-version dialog; Canceled is the enum's default value, and only Remind
    /// and Download update the stored date and version.
    /// </summary>
    public enum NewVersionAvailableNotificationResult
    {
        Canceled,
        Remind,
        Download
    }
}
