/*
 * Turns an MsixBuildRequest into a full MSIX package or into just an AppxManifest.xml. Build and
 * BuildManifest each create a Package model and an MsixBuildContext, let InitManifest fill in
 * identity, properties, resources, dependencies and capabilities, and add the store logo. Both
 * then run the same nine IMsixBuildOperation steps on the shared context. Build writes either the
 * generated model or a supplied manifest file through the package writer, closes it, creates a
 * short-lived self-signed certificate when needed and signs the package. BuildManifest passes no
 * writer and only serializes the manifest next to the package path.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Services;
using SelraTix.Tpw.SignTool;
using BriroVex.Models;

namespace BriroVex.Msix
{
    public class MsixBuilder
    {
        /// <summary>
        /// Progress text goes through progressCallback before each step, and the callback is used
        /// without a null check. Any exception disposes the writer and is rethrown.
        /// </summary>
        public void Build(MsixBuildRequest request, ProgressCallback progressCallback)
        {
            progressCallback.SetMessage("Preparing to package...");

            // The package starts with only a Name in its identity, and InitManifest later sets the
            // full identity on the context's manifest.
            var package = new Package
            {
                Identity = new CT_Identity
                {
                    Name = request.PackageName
                }
            };
            // Opened before the try block, so the catch can dispose it if any later step fails.
            var packageWriter = MsixPackageWriter.Create(request.PackagePath, request.PackageName);
            var context = new MsixBuildContext(request, packageWriter, package);

            try
            {
                progressCallback.SetMessage("Initializing manifest...");
                // InitManifest must run before the logo line, because it assigns Properties on the
                // context's manifest and the next line writes Logo into package.Properties.
                InitManifest(context);
                progressCallback.SetMessage("Adding logo...");
                package.Properties.Logo = MsixAssetHandler.AddAsset(context, "StoreLogo.png", request.StoreLogo);

                progressCallback.SetMessage("Adding files...");
                // The steps run in this fixed order on the shared context. BuildManifest runs the
                // same steps but places registries before surrogate servers.
                addFilesOperation.Execute(context);
                progressCallback.SetMessage("Adding shortcuts...");
                addShortcutsOperation.Execute(context);
                progressCallback.SetMessage("Adding fonts...");
                addFontsOperation.Execute(context);
                progressCallback.SetMessage("Adding file type associations...");
                addFileTypeAssociationOperation.Execute(context);
                progressCallback.SetMessage("Adding services...");
                addServicesOperation.Execute(context);
                progressCallback.SetMessage("Adding url protocols...");
                addUrlProtocolOperation.Execute(context);
                progressCallback.SetMessage("Adding COM interfaces...");
                addComInterfacesOperation.Execute(context);
                progressCallback.SetMessage("Adding surrogate servers...");
                addSurrogateServersOperation.Execute(context);
                progressCallback.SetMessage("Adding registries...");
                addRegistriesOperation.Execute(context);

                progressCallback.SetMessage("Building package...");
                // A supplied manifest is used only when the path is non-empty and the file exists.
                // In that case the generated model is not written, although the steps above have
                // already run.
                if (request.Manifest.IsNotEmpty() && File.Exists(request.Manifest))
                {
                    packageWriter.Write(request.Manifest);
                }
                else
                {
                    packageWriter.Write(package);
                }

                progressCallback.SetMessage("Closing package...");
                // Disposed here so the package file at PackagePath is complete before the
                // certificate and signing steps work on it.
                packageWriter.Dispose();

                // A certificate is created only when self-signing is chosen, a path is set and no
                // file exists there yet or it has expired; an existing file is otherwise reused as is.
                var certificateExpired = false;
                if (request.SigningPreference == SigningPreference.SelfSigned &&
                request.SigningPreference.CertificatePath.IsNotEmpty() && File.Exists(request.SigningPreference.CertificatePath))
                {
                    // The existing file is opened with the configured password only to read its
                    // expiry. A wrong password makes the constructor throw, and that goes to the
                    // catch below.
                    using (var existing = new X509Certificate2(request.SigningPreference.CertificatePath, request.SigningPreference.CertificatePassword))
                    {
                        // NotAfter is compared with local time, and a certificate whose end has
                        // passed counts as expired.
                        certificateExpired = existing.NotAfter <= DateTime.Now;
                    }
                }
                if (request.SigningPreference == SigningPreference.SelfSigned &&
                request.SigningPreference.CertificatePath.IsNotEmpty() && (!File.Exists(request.SigningPreference.CertificatePath) || certificateExpired))
                {
                    //create certificate
                    using (var key = ECDsa.Create())
                    {
                        // The subject is the request's Publisher, the same string InitManifest
                        // puts into the manifest identity, so the certificate subject and package
                        // publisher match; it must therefore parse as a distinguished name.
                        var req = new CertificateRequest(request.Publisher, key, HashAlgorithmName.SHA256);
                        // Valid from now for two days: a certificate made now expires 48 hours
                        // later, and the first build after that replaces it.
                        using (var cert = req.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(2)))
                        {
                            // Saved as a PFX protected by CertificatePassword, overwriting an
                            // expired file at the same path.
                            File.WriteAllBytes(request.SigningPreference.CertificatePath, cert.Export(X509ContentType.Pfx, request.SigningPreference.CertificatePassword));
                        }
                    }
                }

                // Only PFX and SelfSigned lead to signing, and any other preference leaves the
                // package unsigned.
                if (request.SigningPreference == SigningPreference.PFX || request.SigningPreference == SigningPreference.SelfSigned)
                {
                    progressCallback.SetMessage("Signing package...");
                    SignToolWrapper.Sign(
                        request.SigningPreference.CertificatePath,
                        request.SigningPreference.CertificatePassword,
                        request.PackagePath,
                        request.SigningPreference.TimestampServer);
                }
            } catch
            {
                // Closes the partly written package before rethrowing with the original stack
                // trace.
                progressCallback.SetMessage("Closing package due to error...");
                packageWriter.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Runs the same manifest steps as Build without producing a package, and the context
        /// receives a null writer.
        /// </summary>
        public void BuildManifest(MsixBuildRequest request, ProgressCallback progressCallback)
        {
            progressCallback.SetMessage("Building Manifest...");
            

            var package = new Package
            {
                Identity = new CT_Identity
                {
                    Name = request.PackageName
                }
            };
            var context = new MsixBuildContext(request, null, package);

            InitManifest(context);
            package.Properties.Logo = MsixAssetHandler.AddAsset(context, "StoreLogo.png", request.StoreLogo);
            addFilesOperation.Execute(context);
            addShortcutsOperation.Execute(context);
            addFontsOperation.Execute(context);
            addFileTypeAssociationOperation.Execute(context);
            addServicesOperation.Execute(context);
            addUrlProtocolOperation.Execute(context);
            addComInterfacesOperation.Execute(context);
            addRegistriesOperation.Execute(context);
            addSurrogateServersOperation.Execute(context);

            // If PackagePath has no folder part, the directory is empty and AppxManifest.xml lands
            // in the current working directory.
            var publishDirectory = Path.GetDirectoryName(request.PackagePath);
            var manifestFile = Path.Combine(publishDirectory, "AppxManifest.xml");

            context.ManifestSerializer.Write(manifestFile, context.Manifest);
        }

        /// <summary>
        /// Overwrites identity, properties, resources, dependencies and capabilities on the
        /// context's manifest with request values and fixed defaults.
        /// ProcessorArchitectureSpecified is set so the serializer emits the architecture
        /// attribute.
        /// </summary>
        private void InitManifest(MsixBuildContext context)
        {
            context.Manifest.Identity = new CT_Identity
            {
                Name = context.Request.PackageName,
                Publisher = context.Request.Publisher,
                Version = context.Request.Version,
                ProcessorArchitecture = context.Request.ProcessorArchitecture,
                ProcessorArchitectureSpecified = true,
            };

            // Package integrity enforcement is switched on for the package content.
            context.Manifest.Properties = new CT_Properties
            {
                DisplayName = context.Request.PackageDisplayName,
                PublisherDisplayName = context.Request.PublisherDisplayName,
                Description = context.Request.PackageDisplayName,
                PackageIntegrity = new PackageIntegrity
                {
                    Content = new CT_Enforcement
                    {
                        Enforcement = ST_Enforcement.on
                    }
                }
            };

            // A single en-us resource entry.
            context.Manifest.Resources = new CT_ResourcesResource[]
            {
                new CT_ResourcesResource
                {
                    Language = "en-us"
                }
            };

            // Targets only the Windows.Desktop device family, with fixed minimum and tested
            // versions.
            context.Manifest.Dependencies = new CT_Dependencies()
            {
                TargetDeviceFamily = new CT_DependenciesTargetDeviceFamily[]
                {
                    new CT_DependenciesTargetDeviceFamily
                    {
                        Name = "Windows.Desktop",
                        MinVersion = "10.0.16299.0",
                        MaxVersionTested = "10.0.22581.0"
                    }
                }
            };

            
            // Declares runFullTrust through CustomCapabilityChoice so packaged desktop executables
            // run as full-trust processes.
            context.Manifest.Capabilities = new CT_Capabilities()
            {
                CustomCapabilityChoice = new Capability2[]
                {
                    new Capability2()
                    {
                        Name = "runFullTrust"
                    }
                }
            };
        }

        /// <summary>
        /// One instance of each operation per MsixBuilder, shared by every Build and BuildManifest
        /// call on that builder.
        /// </summary>
        private readonly IMsixBuildOperation addShortcutsOperation = new AddShortcutsOperation();
        private readonly IMsixBuildOperation addFontsOperation = new AddFontsOperation();
        private readonly IMsixBuildOperation addFilesOperation = new AddFilesOperation();
        private readonly IMsixBuildOperation addRegistriesOperation = new AddRegistriesOperation();
        private readonly IMsixBuildOperation addFileTypeAssociationOperation = new AddFileTypeAssociationOperation();
        private readonly IMsixBuildOperation addUrlProtocolOperation = new AddUrlProtocolOperation();
        private readonly IMsixBuildOperation addServicesOperation = new AddServicesOperation();
        private readonly IMsixBuildOperation addComInterfacesOperation = new AddComInterfacesOperation();
        private readonly IMsixBuildOperation addSurrogateServersOperation = new AddSurrogateServersOperation();
    }
}
