using SelraTix.Updater;
using SelraTix.Updater.Api.Config;
using Xunit;

namespace SelraTix.Tests.Updater
{
    /// <summary>
    /// kernel32's profile calls exist on Windows only; here IniFileSection reads and writes through its
    /// managed twin (ManagedProfileFile), which these tests go through.
    /// </summary>
    [Collection(UpdaterCollection.Name)]
    public class UpdaterConfigTests
    {
        private readonly UpdaterFixture _fixture;

        public UpdaterConfigTests(UpdaterFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void ReadsTheIniThePackageBuilderWrites()
        {
            _fixture.WriteIni(_fixture.CreateIni("ConfigTest", triggers: "app|helper.exe"));

            var config = new UpdaterConfig();

            Assert.Equal("ConfigTest", config.App.Id);
            Assert.Equal("1.0.0", config.App.Version);
            Assert.Equal(string.Empty, config.App.TncUrl);
            Assert.Equal(_fixture.BaseUrl + "/version", config.LatestVersionDescriptor.Url);
            Assert.Equal(@"(?<=version=)[\d.]+", config.LatestVersionDescriptor.VersionMatcher);
            Assert.False(config.Scheduling.Enabled);
            Assert.Equal(60000, config.Scheduling.InitialDelay);
            Assert.Null(config.Scheduling.Interval);
            Assert.True(config.Notifications.Enabled);
            Assert.Equal(new[] { "app", "helper.exe" }, config.Notifications.Triggers);
            Assert.Null(config.Logging.InstallerLogsRetentionDays);
        }

        [Fact]
        public async Task ModifyConfigCommandSwitchesSchedulingAndNotifications()
        {
            _fixture.WriteIni(_fixture.CreateIni("ConfigTest"));

            int exitCode = await Program.Main(new[] { "-modify-config", "Scheduling.Enabled=true", "Notifications.Enabled=false" });

            var config = new UpdaterConfig();
            Assert.Equal(0, exitCode);
            Assert.True(config.Scheduling.Enabled);
            Assert.False(config.Notifications.Enabled);
            Assert.Equal("ConfigTest", config.App.Id);
            Assert.Equal(60000, config.Scheduling.InitialDelay);
        }

        [Fact]
        public async Task ModifyConfigCommandRejectsAnUnknownSection()
        {
            _fixture.WriteIni(_fixture.CreateIni("ConfigTest"));

            await Assert.ThrowsAsync<ArgumentException>(() => Program.Main(new[] { "-modify-config", "Nope.Enabled=true" }));
        }
    }
}
