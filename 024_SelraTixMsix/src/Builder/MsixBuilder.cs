/*
 * Builds an MSIX package by running a fixed sequence of operations over one shared
 * MsixBuildContext and reporting each step through the progress callback. Build opens a package
 * writer at the request's package path and initializes the manifest. It then adds files,
 * shortcuts, fonts, integration entries, registry data and PSF support, writes the manifest,
 * closes the writer, and signs the package unless the request asks for an unsigned one.
 * BuildManifest runs the manifest steps with a null writer and saves only AppxManifest.xml in the
 * directory of the package path.
 */
using System.IO;
using SelraTix.Commons;
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Builder
{
    public class MsixBuilder
    {
        public void Build(MsixBuildRequest request, ProgressCallback progressCallback)
        {
            progressCallback.SetMessage("Preparing to package...");
            // The identity starts with just the name; InitManifestOperation replaces it with the
            // full identity.
            var msixManifest = new Package.Package
            {
                Identity = new CT_Identity { Name = request.PackageName }
            };
            var packageWriter = MsixPackageWriter.Create(request.PackagePath, request.PackageName);
            // The context is created before the try block, so the catch can close the same writer
            // if any step fails.
            var context = new MsixBuildContext(request, packageWriter, msixManifest);
            try
            {
                progressCallback.SetMessage("Initializing manifest...");
                // Init comes first because it replaces the identity set above. PSF support reads
                // the manifest's applications and FilesInPackage, so it follows the steps that add
                // content, and the manifest is written into the package only after every step that
                // changes it.
                _initManifestOperation.Execute(context);
                progressCallback.SetMessage("Adding files...");
                _addFilesOperation.Execute(context);
                progressCallback.SetMessage("Adding shortcuts...");
                _addShortcutsOperation.Execute(context);
                progressCallback.SetMessage("Adding fonts...");
                _addFontsOperation.Execute(context);
                progressCallback.SetMessage("Adding file type associations...");
                _addFileTypeAssociationOperation.Execute(context);
                progressCallback.SetMessage("Adding services...");
                _addServicesOperation.Execute(context);
                progressCallback.SetMessage("Adding url protocols...");
                _addUrlProtocolOperation.Execute(context);
                progressCallback.SetMessage("Adding COM interfaces...");
                _addComInterfacesOperation.Execute(context);
                progressCallback.SetMessage("Adding surrogate servers...");
                _addSurrogateServersOperation.Execute(context);
                progressCallback.SetMessage("Adding registries...");
                _addRegistriesOperation.Execute(context);
                progressCallback.SetMessage("Adding PSF support...");
                _enablePsfOperation.Execute(context);
                progressCallback.SetMessage("Building package...");
                _buildPackageOperation.Execute(context);
                progressCallback.SetMessage("Closing package...");
                // Signing runs on the closed package and is skipped only for
                // MsixSigningPreference.Unsigned.
                _closePackageOperation.Execute(context);
                if(!(context.Request.SigningPreference == MsixSigningPreference.Unsigned))
                {
                    progressCallback.SetMessage("Signing package...");
                    _signPackageOperation.Execute(context);
                }
            }
            catch
            {
                // If any step fails, the writer is closed, and throw; then rethrows the original
                // exception unchanged.
                progressCallback.SetMessage("Closing package due to error...");
                _closePackageOperation.Execute(context);
                throw;
            }
        }

        public void BuildManifest(MsixBuildRequest request, ProgressCallback progressCallback)
        {
            progressCallback.SetMessage("Building Manifest...");
            var msixManifest = new Package.Package
            {
                Identity = new CT_Identity { Name = request.PackageName }
            };
            // With no package writer, EnablePsfOperation and MsixAssetHandler skip their writes
            // through ?. but still record paths in FilesInPackage.
            var context = new MsixBuildContext(request, null, msixManifest);
            _initManifestOperation.Execute(context);
            _addFilesOperation.Execute(context);
            _addShortcutsOperation.Execute(context);
            _addFontsOperation.Execute(context);
            _addFileTypeAssociationOperation.Execute(context);
            _addServicesOperation.Execute(context);
            _addUrlProtocolOperation.Execute(context);
            _addComInterfacesOperation.Execute(context);
            _addRegistriesOperation.Execute(context);
            _addSurrogateServersOperation.Execute(context);
            _enablePsfOperation.Execute(context);

            // The manifest is written to AppxManifest.xml in the directory that contains
            // PackagePath.
            var manifestOutputPath = Path.Combine(Path.GetDirectoryName(request.PackagePath), "AppxManifest.xml");
            context.ManifestSerializer.Write(manifestOutputPath, context.Manifest);
        }

        private readonly IMsixBuildOperation _initManifestOperation  = new InitManifestOperation();

        private readonly IMsixBuildOperation _addShortcutsOperation = new AddShortcutsOperation();

        private readonly IMsixBuildOperation _addFontsOperation = new AddFontsOperation();

        private readonly IMsixBuildOperation _addFilesOperation = new AddFilesOperation();

        private readonly IMsixBuildOperation _addRegistriesOperation = new AddRegistriesOperation();

        private readonly IMsixBuildOperation _addFileTypeAssociationOperation = new AddFileTypeAssociationOperation();

        private readonly IMsixBuildOperation _addUrlProtocolOperation = new AddUrlProtocolOperation();

        private readonly IMsixBuildOperation _addServicesOperation = new AddServicesOperation();

        private readonly IMsixBuildOperation _addComInterfacesOperation = new AddComInterfacesOperation();

        private readonly IMsixBuildOperation _addSurrogateServersOperation = new AddSurrogateServersOperation();

        private readonly IMsixBuildOperation _enablePsfOperation = new EnablePsfOperation();

        private readonly IMsixBuildOperation _buildPackageOperation = new BuildPackageOperation();

        private readonly IMsixBuildOperation _closePackageOperation = new ClosePackageOperation();

        private readonly IMsixBuildOperation _signPackageOperation = new SignPackageOperation();
    }
}
