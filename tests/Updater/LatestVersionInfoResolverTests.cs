using System.ServiceModel;
using SelraTix.Updater.Api;
using SelraTix.Updater.Api.Config;
using Xunit;

namespace SelraTix.Tests.Updater
{
    [Collection(UpdaterCollection.Name)]
    public class LatestVersionInfoResolverTests
    {
        private readonly UpdaterFixture _fixture;

        public LatestVersionInfoResolverTests(UpdaterFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task ResolvesTheLatestVersionFromTheVersionPage()
        {
            string checkSum = new string('a', 64);
            _fixture.WriteIni(_fixture.CreateIni("LookupTest", installedVersion: "1.2.0"));
            _fixture.Serve("/version", $"name=Test App Pro\nversion=2.3.4\ninstaller=https://example.invalid/app-2.3.4.msi\nsha256={checkSum}\n");

            LatestVersionInfo info = await new LatestVersionInfoResolver(new UpdaterConfig()).Get();

            Assert.Equal("2.3.4", info.Version);
            Assert.Equal("https://example.invalid/app-2.3.4.msi", info.InstallerUrl);
            Assert.Equal(checkSum, info.CheckSum);
            Assert.Equal("Test App Pro", info.AppName);
            // An optional field with no matcher set matches the empty string.
            Assert.Equal(string.Empty, info.Publisher);
            Assert.Contains("LookupTest/1.2.0", _fixture.UserAgents);
        }

        [Fact]
        public async Task RefusesAVersionUrlThatIsNotHttps()
        {
            _fixture.WriteIni(_fixture.CreateIni("LookupTest").Replace("Url=https://", "Url=http://"));

            var fault = await Assert.ThrowsAsync<FaultException<UpdaterServiceFault>>(() => new LatestVersionInfoResolver(new UpdaterConfig()).Get());

            Assert.Equal(UpdaterServiceFaultType.InvalidLatestVersionInfo, fault.Detail.Type);
        }

        [Fact]
        public async Task FailsTheCheckWhenThePageIsNotFound()
        {
            _fixture.WriteIni(_fixture.CreateIni("LookupTest"));
            _fixture.Serve("/version", "gone", status: 404);

            var fault = await Assert.ThrowsAsync<FaultException<UpdaterServiceFault>>(() => new LatestVersionInfoResolver(new UpdaterConfig()).Get());

            Assert.Equal(UpdaterServiceFaultType.LatestVersionInfoCheckFailed, fault.Detail.Type);
        }

        [Fact]
        public async Task RejectsAPageWithoutAVersion()
        {
            _fixture.WriteIni(_fixture.CreateIni("LookupTest"));
            _fixture.Serve("/version", $"installer=https://example.invalid/app.msi\nsha256={new string('a', 64)}\n");

            var fault = await Assert.ThrowsAsync<FaultException<UpdaterServiceFault>>(() => new LatestVersionInfoResolver(new UpdaterConfig()).Get());

            Assert.Equal(UpdaterServiceFaultType.InvalidLatestVersionInfo, fault.Detail.Type);
        }
    }
}
