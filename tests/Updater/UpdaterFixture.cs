using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using SelraTix.Updater.Api;
using Xunit;

namespace SelraTix.Tests.Updater
{
    /// <summary>
    /// The updater reads one INI beside the running assembly, so its tests run one at a time.
    /// </summary>
    [CollectionDefinition(Name)]
    public class UpdaterCollection : ICollectionFixture<UpdaterFixture>
    {
        public const string Name = "Updater";
    }

    /// <summary>
    /// An HTTPS server on 127.0.0.1 for the run (the updater accepts https only), with a certificate made for
    /// the run and trusted for the current user while the tests run, and the updater INI written beside the
    /// test assembly, where UpdaterConfig reads it.
    /// </summary>
    public sealed class UpdaterFixture : IDisposable
    {
        private readonly X509Certificate2 _certificate;
        private readonly X509Certificate2 _trustedCertificate;
        private readonly TcpListener _listener;
        private readonly Dictionary<string, (int Status, byte[] Body)> _routes = new();

        public UpdaterFixture()
        {
            using RSA key = RSA.Create(2048);
            var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var subjectAlternativeName = new SubjectAlternativeNameBuilder();
            subjectAlternativeName.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(subjectAlternativeName.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddMinutes(-5), DateTimeOffset.Now.AddHours(2));
            _certificate = X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
            _trustedCertificate = X509CertificateLoader.LoadCertificate(certificate.RawData);
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(_trustedCertificate);
            }

            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            BaseUrl = $"https://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}";
            _ = Task.Run(ServeAsync);
        }

        public string BaseUrl { get; }

        public string IniPath => Path.Combine(AppContext.BaseDirectory, "SelraTix.Updater.ini");

        public List<string> UserAgents { get; } = new();

        public void Serve(string path, string body, int status = 200) => Serve(path, Encoding.UTF8.GetBytes(body), status);

        public void Serve(string path, byte[] body, int status = 200)
        {
            lock (_routes)
            {
                _routes[path] = (status, body);
            }
        }

        public void WriteIni(string contents) => File.WriteAllText(IniPath, contents);

        /// <summary>
        /// An INI as 021's MsiUpdaterConfigSerializer writes it, with the version page served here.
        /// </summary>
        public string CreateIni(string id, string installedVersion = "1.0.0", string triggers = "") =>
            $"""
            [App]
            # App ID. ID is used to build WCF connection URL for apps to communicate with scheduler and updater.
            Id={id}
            Name=Test App
            Publisher=Test Publisher
            Version={installedVersion}
            Logo=AppLogo.ico

            [LatestVersionDescriptor]
            Url={BaseUrl}/version
            InstallerUrlMatcher=(?<=installer=)\S+
            VersionMatcher=(?<=version=)[\d.]+
            CheckSumMatcher=(?<=sha256=)[0-9A-Fa-f]{"{64}"}
            AppNameMatcher=(?<=name=).+

            [Scheduling]
            Enabled=false
            InitialDelay=60000
            Interval=
            RetryInterval=3600000

            [Notifications]
            Enabled=true
            Triggers={triggers}

            [Logging]
            InstallerLogsRetentionDays=
            """;

        public void Dispose()
        {
            _listener.Stop();
            File.Delete(IniPath);
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(_trustedCertificate);
            }

            _trustedCertificate.Dispose();
            _certificate.Dispose();
        }

        private async Task ServeAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception exception) when (exception is ObjectDisposedException || exception is SocketException)
                {
                    return;
                }

                _ = Task.Run(() => AnswerAsync(client));
            }
        }

        private async Task AnswerAsync(TcpClient client)
        {
            using (client)
            using (var ssl = new SslStream(client.GetStream()))
            {
                try
                {
                    await ssl.AuthenticateAsServerAsync(_certificate);
                    using var reader = new StreamReader(ssl, Encoding.ASCII, false, 1024, leaveOpen: true);
                    string path = (await reader.ReadLineAsync() ?? string.Empty).Split(' ').ElementAtOrDefault(1) ?? string.Empty;
                    string line;
                    while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
                    {
                        if (line.StartsWith("User-Agent:", StringComparison.OrdinalIgnoreCase))
                        {
                            lock (UserAgents)
                            {
                                UserAgents.Add(line.Substring("User-Agent:".Length).Trim());
                            }
                        }
                    }

                    (int Status, byte[] Body) route;
                    lock (_routes)
                    {
                        route = _routes.TryGetValue(path, out var found) ? found : (404, Array.Empty<byte>());
                    }

                    byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 {route.Status} X\r\nContent-Length: {route.Body.Length}\r\nConnection: close\r\n\r\n");
                    await ssl.WriteAsync(head);
                    await ssl.WriteAsync(route.Body);
                }
                catch (IOException)
                {
                }
            }
        }
    }

    /// <summary>
    /// Keeps every report of an update session, as the UI would receive them.
    /// </summary>
    public sealed class ProgressRecorder : IUpdateProgress
    {
        public List<UpdateProgress> Reports { get; } = new();

        public void OnReport(UpdateProgress progress) => Reports.Add(progress);

        /// <summary>
        /// The stages in report order, each repeated stage once.
        /// </summary>
        public UpdateStage[] Stages() => Reports.Select(report => report.Stage)
            .Where((stage, index) => index == 0 || Reports[index - 1].Stage != stage).ToArray();
    }
}
