using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace SelraTix.Signature
{
    /// <summary>
    /// Signs files with signtool.exe (Windows SDK). The app ships signtool and the Azure Artifact
    /// Signing client library (Azure.CodeSigning.Dlib.dll) in a SignTool folder, which
    /// ConfigureBinaries points at; without it signtool.exe is looked up on the PATH. signtool exists
    /// only on Windows: elsewhere signing fails with a SigningException saying so.
    /// </summary>
    public static class SignTool
    {
        private const string SignToolFileName = "signtool.exe";
        private const string ArtifactSigningDlibFileName = "Azure.CodeSigning.Dlib.dll";

        private static string? _binariesDirectory;

        public static void ConfigureBinaries(string directory)
        {
            _binariesDirectory = directory;
        }

        /// <summary>
        /// Signs a file with a certificate profile of Azure Artifact Signing, described by the
        /// metadata (manifest) file, and timestamps it.
        /// </summary>
        public static void SignWithArtifactSigning(string file, string hashAlgorithm, string? timestampServer, string manifestFile,
            TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            var arguments = new StringBuilder("sign /v");
            arguments.Append(" /fd ").Append(hashAlgorithm);
            if (!string.IsNullOrEmpty(timestampServer))
            {
                arguments.Append(" /tr ").Append(Quote(timestampServer)).Append(" /td ").Append(hashAlgorithm);
            }

            arguments.Append(" /dlib ").Append(Quote(GetBinaryPath(ArtifactSigningDlibFileName)));
            arguments.Append(" /dmdf ").Append(Quote(manifestFile));
            arguments.Append(' ').Append(Quote(file));
            Run(arguments.ToString(), timeout, cancellationToken);
        }

        private static void Run(string arguments, TimeSpan? timeout, CancellationToken cancellationToken)
        {
            var startInfo = new ProcessStartInfo(GetBinaryPath(SignToolFileName), arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            Process process;
            try
            {
                process = Process.Start(startInfo)!;
            }
            catch (Win32Exception e)
            {
                throw new SigningException($"{SignToolFileName} could not be started: {e.Message}", e);
            }

            using (process)
            {
                var output = process.StandardOutput.ReadToEndAsync(cancellationToken);
                var error = process.StandardError.ReadToEndAsync(cancellationToken);
                using var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                if (timeout is { } limit)
                {
                    timeoutSource.CancelAfter(limit);
                }

                try
                {
                    process.WaitForExitAsync(timeoutSource.Token).GetAwaiter().GetResult();
                }
                catch (OperationCanceledException)
                {
                    process.Kill(true);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw;
                    }

                    throw new SigningException($"Signing did not finish within {timeout}.");
                }

                if (process.ExitCode != 0)
                {
                    var message = error.GetAwaiter().GetResult();
                    throw new SigningException(string.IsNullOrWhiteSpace(message) ? output.GetAwaiter().GetResult() : message);
                }
            }
        }

        private static string GetBinaryPath(string fileName)
        {
            if (_binariesDirectory is not null)
            {
                var path = Path.Combine(_binariesDirectory, fileName);
                if (File.Exists(path))
                {
                    return path;
                }
            }

            return fileName;
        }

        private static string Quote(string value) => "\"" + value.TrimEnd('\\') + "\"";
    }
}
