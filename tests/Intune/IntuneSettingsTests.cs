using SelraTix.Intune.Config;
using Xunit;

namespace SelraTix.Tests.Intune;

public class IntuneSettingsTests
{
    private static void WithAppData(Action<string> test)
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        var previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
        try
        {
            test(appData);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
        }
    }

    [Fact]
    public void SettingsRoundTripThroughTheUserFile()
    {
        WithAppData(appData =>
        {
            var group = new IntuneAppGroupAssignmentsTemplateSettings { Id = "g1", Name = "Pilot", Included = true };
            var settings = new IntuneSettings();
            settings.Auth.ClientId = "client";
            settings.Auth.Scopes = ["DeviceManagementApps.ReadWrite.All"];
            settings.Auth.Accounts = [new IntuneAccountSettings(settings) { TenantName = "contoso", UserName = "admin" }];
            settings.Upload.MaximumConcurrency = 7;
            settings.DefaultAppTemplate.PSADTv4InstallCommand = "Invoke-AppDeployToolkit.exe -DeploymentType Install";
            settings.DefaultAppTemplate.RequiredGroups = [group];
            settings.Save();

            Assert.True(File.Exists(Path.Combine(appData, "SelraTix", "intune.config")));
            var reread = new IntuneSettings();
            Assert.Equal("client", reread.Auth.ClientId);
            Assert.Equal(["DeviceManagementApps.ReadWrite.All"], reread.Auth.Scopes);
            var account = Assert.Single(reread.Auth.Accounts);
            Assert.Equal("contoso", account.TenantName);
            Assert.Equal("client", account.ApplicationId);
            Assert.Equal(7, reread.Upload.MaximumConcurrency);
            Assert.Equal("Invoke-AppDeployToolkit.exe -DeploymentType Install", reread.DefaultAppTemplate.PSADTv4InstallCommand);
            Assert.Equal("Pilot", Assert.Single(reread.DefaultAppTemplate.RequiredGroups).Name);
        });
    }

    [Fact]
    public void OldQuotedUninstallCommandIsRewrittenAndSaved()
    {
        WithAppData(appData =>
        {
            var settings = new IntuneSettings();
            settings.DefaultAppTemplate.PSADTv3UninstallCommand = "Deploy-Application.exe -DeploymentType 'Uninstall'";
            settings.Save();

            // The first load rewrites the value and saves it, so a later load reads the rewritten one from disk.
            _ = new IntuneSettings();
            Assert.Equal("Deploy-Application.exe -DeploymentType Uninstall", new IntuneSettings().DefaultAppTemplate.PSADTv3UninstallCommand);
        });
    }

    [Fact]
    public void ShippedSettingsGiveANewTenantItsSignIn()
    {
        WithAppData(_ =>
        {
            // A fresh install has no user file: the intune.config beside the program supplies the sign-in.
            var settings = new IntuneSettings();
            var account = new IntuneAccountSettings(settings);

            Assert.Equal("14d82eec-204b-4c2f-b7e8-296a70dab67e", account.ApplicationId);
            Assert.Equal("organizations", account.TenantId);
            Assert.Contains("DeviceManagementApps.ReadWrite.All", account.Scopes);
            Assert.Equal(settings.Auth.DefaultScopes, account.Scopes);
        });
    }
}
