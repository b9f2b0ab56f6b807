using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using BriroVex.Models;
using SelraTix.Commons;

namespace BriroVexCL.Commands
{
    /// <summary>
    /// msixValidate -path &lt;msix&gt;: lists what is wrong with an MSIX package, one MsixValidationModel per finding:
    /// the footprint files a package must hold, the manifest's identity, and the executables its applications
    /// start. Errors fail the command; a missing signature is a warning, since a package can be signed later.
    /// </summary>
    public class MsixValidateCommand : CLCommand
    {
        private const string Error = "Error";
        private const string Warning = "Warning";
        private const string ManifestFileName = "AppxManifest.xml";
        private const string SignatureFileName = "AppxSignature.p7x";
        private const string ManifestNamespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10";
        private const string MsixUrl = "https://learn.microsoft.com/en-us/windows/msix/overview";
        private const string SigningUrl = "https://learn.microsoft.com/en-us/windows/msix/package/signing-package-overview";
        private const string IdentityUrl = "https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-identity";
        private const string ApplicationUrl = "https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-application";

        private static readonly string[] FootprintFileNames = { ManifestFileName, "AppxBlockMap.xml", "[Content_Types].xml" };

        private static readonly CommandLineArg PathParam = new CommandLineArg("-path");

        public override string CommandName => "msixValidate";

        public override void Execute(string[] args)
        {
            var packagePath = GetParamValue(args, PathParam);
            if (!File.Exists(packagePath))
            {
                throw new ExceptionWithReadKey($"File does not exist: \"{packagePath}\"");
            }

            var results = Validate(packagePath);
            foreach (var result in results)
            {
                Console.WriteLine($"{result.Type}: {result.Description} [{result.Path}] {result.Url}");
            }

            var errorCount = results.Count(result => result.Type == Error);
            if (errorCount > 0)
            {
                throw new ExceptionWithReadKey($"\"{packagePath}\" is not a valid MSIX package: {errorCount} error(s)");
            }

            Console.WriteLine($"\"{packagePath}\" is a valid MSIX package ({results.Count} warning(s))");
        }

        private static List<MsixValidationModel> Validate(string packagePath)
        {
            var results = new List<MsixValidationModel>();
            ZipArchive package;
            try
            {
                package = ZipFile.OpenRead(packagePath);
            }
            catch (InvalidDataException)
            {
                results.Add(Result(Error, "The file is not a package (not a ZIP archive)", packagePath, MsixUrl));
                return results;
            }

            using (package)
            {
                // Part names are stored with "/" and percent-encoded ("My%20App.exe").
                var partNames = new HashSet<string>(package.Entries.Select(entry => Uri.UnescapeDataString(entry.FullName)), StringComparer.OrdinalIgnoreCase);
                foreach (var fileName in FootprintFileNames.Where(fileName => !partNames.Contains(fileName)))
                {
                    results.Add(Result(Error, $"{fileName} is missing", fileName, MsixUrl));
                }

                if (!partNames.Contains(SignatureFileName))
                {
                    results.Add(Result(Warning, "The package is not signed; Windows installs only signed packages", SignatureFileName, SigningUrl));
                }

                var manifestEntry = package.GetEntry(ManifestFileName);
                if (manifestEntry != null)
                {
                    ValidateManifest(manifestEntry, partNames, results);
                }
            }

            return results;
        }

        private static void ValidateManifest(ZipArchiveEntry manifestEntry, ICollection<string> partNames, List<MsixValidationModel> results)
        {
            XDocument manifest;
            try
            {
                using (var stream = manifestEntry.Open())
                {
                    manifest = XDocument.Load(stream);
                }
            }
            catch (XmlException e)
            {
                results.Add(Result(Error, $"The manifest is not valid XML: {e.Message}", ManifestFileName, MsixUrl));
                return;
            }

            XNamespace ns = ManifestNamespace;
            var identity = manifest.Root?.Element(ns + "Identity");
            if (identity == null)
            {
                results.Add(Result(Error, "The manifest has no Identity", ManifestFileName, IdentityUrl));
            }
            else
            {
                foreach (var attributeName in new[] { "Name", "Publisher", "Version" })
                {
                    if (((string)identity.Attribute(attributeName)).IsEmpty())
                    {
                        results.Add(Result(Error, $"The Identity has no {attributeName}", ManifestFileName, IdentityUrl));
                    }
                }

                // A package version has four parts from 0 to 65535, e.g. "1.2.0.0".
                var version = (string)identity.Attribute("Version");
                var parts = version?.Split('.');
                if (version.IsNotEmpty() && (parts.Length != 4 || parts.Any(part => !ushort.TryParse(part, out _))))
                {
                    results.Add(Result(Error, $"The Identity Version \"{version}\" is not four numbers from 0 to 65535 (major.minor.build.revision)", ManifestFileName, IdentityUrl));
                }
            }

            foreach (var application in manifest.Descendants(ns + "Application"))
            {
                var executable = (string)application.Attribute("Executable");
                if (executable.IsNotEmpty() && !partNames.Contains(executable.Replace('\\', '/')))
                {
                    results.Add(Result(Error, $"Application \"{(string)application.Attribute("Id")}\" starts \"{executable}\", which is not in the package", executable, ApplicationUrl));
                }
            }
        }

        private static MsixValidationModel Result(string type, string description, string path, string url)
        {
            return new MsixValidationModel { Type = type, Description = description, Path = path, Url = url };
        }
    }
}
