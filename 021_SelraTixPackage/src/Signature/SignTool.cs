using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace SelraTix.Signature
{
    /// <summary>
    /// Signs files with signtool.exe (Windows SDK), found in the program's SignTool folder (or the one
    /// ConfigureBinaries points at) or else on the PATH: with a certificate file and its password, with a certificate of the user's or
    /// the machine's store (by thumbprint), or with a certificate profile of Azure Artifact Signing
    /// (through its signtool client library, Azure.CodeSigning.Dlib.dll). The file is timestamped
    /// when a timestamp server is given. signtool exists only on Windows: elsewhere signing fails
    /// with a SigningException saying so.
    /// </summary>
    public static class SignTool
    {
        private const string SignToolFileName = "signtool.exe";
        private const string ArtifactSigningDlibFileName = "Azure.CodeSigning.Dlib.dll";
        private static string BinariesDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SignTool");

        public static void ConfigureBinaries(string directory)
        {
            BinariesDirectory = directory;
        }

        public static void SignWithPathAndPassword(string file, string hashAlgorithm, string timestampServer, string certificatePath, SecureString password)
        {
            var arguments = CreateSignArguments(hashAlgorithm, timestampServer);
            arguments.Append(" /f ").Append(Quote(certificatePath));
            if (password != null && password.Length > 0)
            {
                arguments.Append(" /p ").Append(Quote(ToPlainText(password)));
            }

            arguments.Append(' ').Append(Quote(file));
            Run(arguments.ToString(), null, CancellationToken.None);
        }

        public static void SignWithThumbprint(string file, string hashAlgorithm, string timestampServer, string thumbprint, StoreLocation storeLocation)
        {
            var arguments = CreateSignArguments(hashAlgorithm, timestampServer);
            arguments.Append(" /sha1 ").Append(thumbprint);
            if (storeLocation == StoreLocation.LocalMachine)
            {
                arguments.Append(" /sm");
            }

            arguments.Append(' ').Append(Quote(file));
            Run(arguments.ToString(), null, CancellationToken.None);
        }

        /// <summary>
        /// The manifest (metadata) file names the Artifact Signing endpoint, account and profile;
        /// description and descriptionUrl are shown by Windows for the signed file.
        /// </summary>
        public static void SignWithArtifactSigning(string file, string hashAlgorithm, string timestampServer, string manifestFile,
            string description = null, string descriptionUrl = null, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            var arguments = CreateSignArguments(hashAlgorithm, timestampServer);
            if (!string.IsNullOrEmpty(description))
            {
                arguments.Append(" /d ").Append(Quote(description));
            }

            if (!string.IsNullOrEmpty(descriptionUrl))
            {
                arguments.Append(" /du ").Append(Quote(descriptionUrl));
            }

            arguments.Append(" /dlib ").Append(Quote(GetBinaryPath(ArtifactSigningDlibFileName)));
            arguments.Append(" /dmdf ").Append(Quote(manifestFile));
            arguments.Append(' ').Append(Quote(file));
            Run(arguments.ToString(), timeout, cancellationToken);
        }

        private static StringBuilder CreateSignArguments(string hashAlgorithm, string timestampServer)
        {
            var arguments = new StringBuilder("sign /v");
            arguments.Append(" /fd ").Append(hashAlgorithm);
            if (!string.IsNullOrEmpty(timestampServer))
            {
                arguments.Append(" /tr ").Append(Quote(timestampServer)).Append(" /td ").Append(hashAlgorithm);
            }

            return arguments;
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
                process = Process.Start(startInfo);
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
            var path = Path.Combine(BinariesDirectory, fileName);
            return File.Exists(path) ? path : fileName;
        }

        private static string ToPlainText(SecureString secureString)
        {
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(secureString);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        private static string Quote(string value) => "\"" + value.TrimEnd('\\') + "\"";
    }
}
