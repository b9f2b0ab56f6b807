/*
 * Compares the remote latest version with the running assembly's version and offers a download
 * dialog, throttled differently depending on DoNotShowUpdateWindow. The date and version of each
 * shown offer are saved in UpdatesSettings. Manual checks always report an outcome, whether an
 * update, up to date or failure. Automatic checks stay silent unless an update is offered.
 */
namespace SelraTix.Shared.Presentation;

using System;
using System.Reflection;
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.Tpw.Explorer;
using SelraTix.Updates;

public class UpdatesDialogProvider
{
    public static async Task CheckForUpdates(bool isManualCheck = false)
    {
        int id = 0;
        bool show;
        // id starts at 0, so case 0 always runs. A break inside the try leaves the switch, and a
        // caught exception sets id to 1 for the error message below.
        switch (id)
        {
            case 0:
                try
                {
                    string s = Assembly.GetExecutingAssembly().GetName().Name;
                    Version currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
                    var checkCommunity = UpdateApi.GetLatestVersionMP;
                    var checkPro = UpdateApi.GetLatestVersionMRP;
                    Version versionOnRemote;

                    // The assembly name picks the version feed: GetLatestVersionMP for SelraTix,
                    // GetLatestVersionMRP otherwise.
                    if (s == "SelraTix")
                    {
                          versionOnRemote = await DependencyManager.Find<UpdatesService>().GetNewestVersion(checkCommunity);
                    }
                    else
                    {
                        versionOnRemote = await DependencyManager.Find<UpdatesService>().GetNewestVersion(checkPro);
                    }

                    string updateUrl = await DependencyManager.Find<UpdatesService>().GetUpdateUrl();
                    // Only manual checks stop here. An automatic check continues, and any
                    // exception raised later lands in the catch, which shows nothing when the
                    // check is not manual.
                    if ((StringExtensions.IsEmpty(updateUrl) || versionOnRemote == null) && isManualCheck)
                    {
                        await WindowManager.ShowMessageAsync(string.Empty, "Unable to check for updates.");
                        break;
                    }

                    show = false;
                    // A missing last date becomes DateTime.MinValue, which always passes the 7-day
                    // test below; a missing stored version leaves lastShown null.
                    DateTime date = DependencyManager.Find<UpdatesSettings>().LastUpdateShownDate ?? DateTime.MinValue;
                    Version lastShown;
                    lastShown = StringExtensions.IsNotEmpty(DependencyManager.Find<UpdatesSettings>().LastUpdateVersionShown) ? new Version(DependencyManager.Find<UpdatesSettings>().LastUpdateVersionShown) : null;

                    // check if user doesn't want to be bothered by updates reminder everytyime
                    if (DependencyManager.Find<UpdatesSettings>().DoNotShowUpdateWindow)
                    {
                        // With reminders off, an automatic check offers only a version newer than
                        // both the current one and the last one offered. For example, with current
                        // 1.2 and last offered 1.3, remote 1.3 stays hidden and 1.4 is shown.
                        show = (isManualCheck && versionOnRemote.CompareTo(currentVersion) > 0) || (lastShown != null && (versionOnRemote.CompareTo(lastShown) > 0 && versionOnRemote.CompareTo(currentVersion) > 0));
                    }
                    else
                    {
                        // Otherwise a newer version is offered when the last offer was at least 7
                        // days ago, matching the Remind in 7 days button, or on a manual check.
                        show = versionOnRemote.CompareTo(currentVersion) > 0 && (DateTime.Compare(date, DateTime.Now.AddDays(-7)) <= 0 || isManualCheck);
                    }

                    // if update is available
                    if (show)
                    {
                        // Saved before the dialog opens, so answering No still starts the 7-day
                        // wait and raises the bar for the DoNotShowUpdateWindow rule.
                        DependencyManager.Find<UpdatesSettings>().LastUpdateShownDate = DateTime.Now;
                        DependencyManager.Find<UpdatesSettings>().LastUpdateVersionShown = versionOnRemote.SafeToString();
                        DependencyManager.Find<UpdatesSettings>().Save();
                        MetroDialogSettings mySettings = new()
                        { AffirmativeButtonText = "Download", NegativeButtonText = "Remind in 7 days", DefaultButtonFocus = MessageDialogResult.Affirmative, ColorScheme = MetroDialogColorScheme.Theme };

                        MessageDialogResult result = await WindowManager.ShowMessageAsync(string.Empty, "New version is available " + versionOnRemote.SafeToString() + " would you like to download it?", MessageDialogStyle.AffirmativeAndNegative, mySettings);
                        if (result == MessageDialogResult.Affirmative)
                        {
                            ExplorerWrapper.OpenWebExplorer(updateUrl);
                        }
                    }
                    else if (isManualCheck)
                    {
                        await WindowManager.ShowMessageAsync(string.Empty, "You're on the latest version of SelraTix.");
                    }
                }
                catch
                {
                    // Any failure, including version parsing or network errors, is reported below
                    // only for manual checks.
                    id = 1;
                }

                break;
        }

        if (id == 1)
        {
            if (isManualCheck)
            {
                await WindowManager.ShowMessageAsync(string.Empty, "Unable to check for updates. Please check Your internet connection.");
            }
        }
    }
}
