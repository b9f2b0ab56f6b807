/*
 * Copies the properties of an existing Win32 LOB app, read from Intune, into the editable
 * IntuneApp model, and completes at once because no work is awaited.
 */
namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneAppFromWin32LobAppInitializer : IIntuneAppInitializer
{
    public Task InitAsync(IntuneApp app)
    {
        app.GeneralInfo.Name = app.MobileApp.DisplayName;
        app.GeneralInfo.Version = app.MobileApp.DisplayVersion;
        app.GeneralInfo.Publisher = app.MobileApp.Publisher;
        app.GeneralInfo.Description = app.MobileApp.Description;
        app.GeneralInfo.InformationUrl = app.MobileApp.InformationUrl;
        app.GeneralInfo.Packager = app.MobileApp.Developer;
        app.GeneralInfo.Owner = app.MobileApp.Owner;

        app.Deployment.CommandLines.InstallationCommandLine = app.MobileApp.InstallCommandLine;
        app.Deployment.CommandLines.UninstallationCommandLine = app.MobileApp.UninstallCommandLine;


        // Without an install experience, installation behaviour, restart behaviour and timeout
        // keep whatever values they already had.
        if (app.MobileApp.InstallExperience != null)
        {
            app.Deployment.Requirements.InstallationBehavior = app.MobileApp.InstallExperience.RunAsAccount;
            app.Deployment.Requirements.RestartBehavior = app.MobileApp.InstallExperience.DeviceRestartBehavior;
            // The timeout is held as text. A missing run time becomes null, and 60 becomes "60".
            app.Deployment.Requirements.InstallationTimeout = app.MobileApp.InstallExperience.MaxRunTimeInMinutes?.ToString();
        }

        app.Deployment.Requirements.Architecture = app.MobileApp.AllowedArchitectures;
        app.Deployment.Requirements.MinOsVersion = app.MobileApp.MinimumSupportedWindowsRelease;

        app.AdditionalInformation.Notes = app.MobileApp.Notes;

        // Replaces categories with a new empty collection, so any earlier selection is discarded.
        app.GeneralInfo.Categories = new();
        app.CreationDate = app.MobileApp.CreatedDateTime?.LocalDateTime;
        // A missing assignment flag counts as not assigned.
        app.IsAssigned = app.MobileApp.IsAssigned ?? false;
        // Builds the portal link from the app's id.
        app.IntuneUrl = string.Format("https://intune.microsoft.com/#view/Microsoft_Intune_Apps/SettingsMenu/~/0/appId/{0}", app.MobileApp.Id);

        // The null-conditional covers both a missing icon and an icon without data, so no logo is
        // set in either case.
        if (app.MobileApp.LargeIcon?.Value != null)
        {
            app.GeneralInfo.Logo = MemoryLogoSource.Create(app.MobileApp.LargeIcon.Value);
        }

        return Task.CompletedTask;
    }
}
