using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace SelraTix.Tpw.SignTool
{
    /// <summary>
    /// Signs files and packages by running signtool.exe (Windows SDK). signtool.exe is taken from
    /// the application folder when it is there, otherwise from the PATH; it exists only on Windows.
    /// </summary>
    public static class SignToolWrapper
    {
        private const string SignToolFileName = "signtool.exe";

        /// <summary>
        /// Signs with a certificate file when certificate names an existing file, otherwise with the
        /// certificate of that thumbprint in the personal store of storeLocation. The timestamp and
        /// the description (shown for the signed file, for example in the UAC prompt) are optional.
        /// </summary>
        public static void Sign(string file, string hashAlgorithm, string certificate, string timestampServer = null, StoreLocation? storeLocation = null, string description = null)
        {
            var arguments = new StringBuilder("sign");
            arguments.Append(" /fd ").Append(hashAlgorithm);

            if (File.Exists(certificate))
            {
                arguments.Append(" /f ").Append(Quote(certificate));
            }
            else
            {
                arguments.Append(" /sha1 ").Append(certificate);
                // The machine store is named with /sm; the user store is signtool's default.
                if (storeLocation == StoreLocation.LocalMachine)
                {
                    arguments.Append(" /sm");
                }
            }

            AppendTimestamp(arguments, timestampServer, hashAlgorithm);

            if (!string.IsNullOrEmpty(description))
            {
                arguments.Append(" /d ").Append(Quote(description));
            }

            arguments.Append(' ').Append(Quote(file));
            Run(arguments.ToString());
        }

        /// <summary>
        /// Signs with a PFX file and its password, hashing with SHA256.
        /// </summary>
        public static void Sign(string certificatePath, SecureString certificatePassword, string file, string timestampServer)
        {
            var arguments = new StringBuilder("sign /fd SHA256");
            arguments.Append(" /f ").Append(Quote(certificatePath));

            if (certificatePassword != null && certificatePassword.Length > 0)
            {
                arguments.Append(" /p ").Append(Quote(ToPlainText(certificatePassword)));
            }

            AppendTimestamp(arguments, timestampServer, "SHA256");

            arguments.Append(' ').Append(Quote(file));
            Run(arguments.ToString());
        }

        private static void AppendTimestamp(StringBuilder arguments, string timestampServer, string hashAlgorithm)
        {
            if (!string.IsNullOrEmpty(timestampServer))
            {
                // RFC 3161 timestamp, digest of the same algorithm as the signature.
                arguments.Append(" /tr ").Append(Quote(timestampServer)).Append(" /td ").Append(hashAlgorithm);
            }
        }

        /// <summary>
        /// Throws when signtool cannot be started or ends with a nonzero exit code; the exception
        /// carries signtool's output.
        /// </summary>
        private static void Run(string arguments)
        {
            var localSignTool = Path.Combine(AppContext.BaseDirectory, SignToolFileName);
            var startInfo = new ProcessStartInfo(File.Exists(localSignTool) ? localSignTool : SignToolFileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            using var process = Process.Start(startInfo);
            // Both streams are read to the end before waiting, so a full pipe cannot block signtool.
            var errorTask = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            var error = errorTask.Result;
            process.WaitForExit();

            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException($"SignTool failed with exit code {process.ExitCode}.{Environment.NewLine}{output}{error}".TrimEnd());
            }
        }

        private static string Quote(string value) => "\"" + value + "\"";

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
    }
}
