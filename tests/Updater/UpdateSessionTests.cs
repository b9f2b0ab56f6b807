using System.Diagnostics;
using System.Security.Cryptography;
using System.ServiceModel;
using SelraTix.Updater.Api;
using SelraTix.Updater.Api.Config;
using Xunit;

namespace SelraTix.Tests.Updater
{
    /// <summary>
    /// Runs update sessions of the updater process (026's Updater) against the version page and installer
    /// served here. Serving IUpdater over named pipes and running the MSI need Windows: the session is driven
    /// directly, with the recorder attached as the client.
    /// </summary>
    [Collection(UpdaterCollection.Name)]
    public sealed class UpdateSessionTests : IDisposable
    {
        private readonly UpdaterFixture _fixture;
        private readonly string _id = "SelraTixUpdaterTests-" + Guid.NewGuid().ToString("N");
        private readonly string _sessionId = Guid.NewGuid().ToString();
        private readonly byte[] _installer = RandomNumberGenerator.GetBytes(300_000);

        public UpdateSessionTests(UpdaterFixture fixture)
        {
            _fixture = fixture;
            _fixture.Serve("/download/App-2.0.0.msi", _installer);
        }

        private TemporaryDirectory Directories => new TemporaryDirectory(new UpdaterConfig());

        public void Dispose()
        {
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _id);
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public async Task SessionReportsItsStagesInOrderUpToTheInstaller()
        {
            SetUp(checkSum: Convert.ToHexString(SHA256.HashData(_installer)));
            var recorder = new ProgressRecorder();

            FaultException<UpdaterServiceFault> fault = await RunSession(recorder);

            Assert.Equal(new[]
            {
                UpdateStage.ResolveInstalledAppInfo,
                UpdateStage.CheckLatestVersionInfo,
                UpdateStage.IsNewerVersionAvailable,
                UpdateStage.DownloadInstaller,
                UpdateStage.CheckArtifactIntegrity,
                UpdateStage.DetectInstallationConflicts,
                UpdateStage.Install,
                // msi.dll is Windows' own: here the installer cannot start.
                UpdateStage.Failed
            }, recorder.Stages());
            Assert.All(recorder.Reports, report => Assert.NotNull(report.Data));
            Assert.Equal("2.0.0", recorder.Reports.Last().Data.UpdateCheckResult.LatestVersion);
            Assert.Equal(1d, recorder.Reports.Last(report => report.Stage == UpdateStage.DownloadInstaller).Data.Download.CurrentFileProgress);
            Assert.Equal(InstallPhase.Prepare, recorder.Reports.Single(report => report.Stage == UpdateStage.Install).Data.Install.Phase);
            Assert.Equal(_installer, File.ReadAllBytes(Path.Combine(Directories.DownloadsDirectory, "App-2.0.0.msi")));
            Assert.Equal(UpdaterServiceFaultType.UnknownError, fault.Detail.Type);
        }

        [Fact]
        public async Task InstallerWithAnotherChecksumIsNotInstalled()
        {
            SetUp(checkSum: new string('0', 64));
            var recorder = new ProgressRecorder();

            FaultException<UpdaterServiceFault> fault = await RunSession(recorder);

            Assert.Equal(UpdaterServiceFaultType.InstallerHashMismatch, fault.Detail.Type);
            Assert.Equal(new[] { UpdateStage.CheckArtifactIntegrity, UpdateStage.Failed }, recorder.Stages().TakeLast(2));
            Assert.Equal(fault.Message, recorder.Reports.Last().Message);
            // The client that lost the pipe reads the same outcome from the session log.
            Assert.Equal(UpdaterServiceFaultType.InstallerHashMismatch, UpdaterResult.ReadFromLog(_sessionId).Fault.Type);
        }

        [Fact]
        public async Task LatestVersionAlreadyInstalledEndsTheSessionBeforeTheDownload()
        {
            SetUp(checkSum: new string('0', 64), installedVersion: "2.0.0");
            var recorder = new ProgressRecorder();

            FaultException<UpdaterServiceFault> fault = await RunSession(recorder);

            Assert.Equal(UpdaterServiceFaultType.LatestVersionAlreadyInstalled, fault.Detail.Type);
            Assert.Equal(new[] { UpdateStage.ResolveInstalledAppInfo, UpdateStage.CheckLatestVersionInfo, UpdateStage.Failed }, recorder.Stages());
        }

        [Fact]
        public async Task FailedDownloadIsReportedAsDownloadFailed()
        {
            SetUp(checkSum: new string('0', 64), installerPath: "/download/missing.msi");
            var recorder = new ProgressRecorder();

            FaultException<UpdaterServiceFault> fault = await RunSession(recorder);

            Assert.Equal(UpdaterServiceFaultType.DownloadFailed, fault.Detail.Type);
            Assert.Equal(new[] { UpdateStage.DownloadInstaller, UpdateStage.Failed }, recorder.Stages().TakeLast(2));
        }

        [Fact]
        public async Task RunningAppWithoutAClientGivesWayAsFilesInUse()
        {
            // The scheduler retries a FilesInUse exit later; the app here is this test process.
            SetUp(checkSum: Convert.ToHexString(SHA256.HashData(_installer)), triggers: Process.GetCurrentProcess().ProcessName + ".exe");

            var updater = new SelraTix.Updater.Updater(_sessionId, new UpdaterConfig());
            var fault = await Assert.ThrowsAsync<FaultException<UpdaterServiceFault>>(() => updater.Run());

            Assert.Equal(UpdaterServiceFaultType.FilesInUse, fault.Detail.Type);
            Assert.Equal(UpdaterServiceFaultType.FilesInUse, UpdaterResult.ReadFromLog(_sessionId).Fault.Type);
        }

        [Fact]
        public async Task MissingWorkingDirectoryFailsTheSession()
        {
            _fixture.WriteIni(_fixture.CreateIni(_id));
            var recorder = new ProgressRecorder();

            FaultException<UpdaterServiceFault> fault = await RunSession(recorder);

            Assert.Equal(UpdaterServiceFaultType.WorkingDirectorySetupFailed, fault.Detail.Type);
            Assert.Equal(new[] { UpdateStage.Failed }, recorder.Stages());
        }

        /// <summary>
        /// Writes the INI, serves the version page and makes the working directories the scheduler makes.
        /// </summary>
        private void SetUp(string checkSum, string installedVersion = "1.0.0", string triggers = "", string installerPath = "/download/App-2.0.0.msi")
        {
            _fixture.WriteIni(_fixture.CreateIni(_id, installedVersion, triggers));
            _fixture.Serve("/version", $"version=2.0.0\ninstaller={_fixture.BaseUrl}{installerPath}\nsha256={checkSum}\n");
            Directory.CreateDirectory(Directories.DownloadsDirectory);
            Directory.CreateDirectory(Directories.LogsDirectory);
        }

        private async Task<FaultException<UpdaterServiceFault>> RunSession(ProgressRecorder recorder)
        {
            var updater = new SelraTix.Updater.Updater(_sessionId, new UpdaterConfig());
            updater.Attach(recorder);
            return await Assert.ThrowsAsync<FaultException<UpdaterServiceFault>>(() => updater.Run());
        }
    }
}
