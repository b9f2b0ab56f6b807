/*
 * For each app folder that has a PSF configuration, points the manifest's matching applications at
 * the PSF launcher and copies the launcher files for the request's processor architecture into
 * that folder. It then adds the configuration, serialized as JSON, beside them. Every added path
 * is recorded in FilesInPackage even when the package writer is null and nothing is written, as in
 * a manifest-only build.
 */
using System.IO;
using System.Linq;
using SelraTix.Msix.Package;
using SelraTix.Msix.Psf;

namespace SelraTix.Msix.Builder
{
    internal class EnablePsfOperation: IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            //Add PSF Launcher and config files to package files
            foreach (var psfConfigPair in context.PsfConfigs)
            {
                var appFolderPath = psfConfigPair.Key;
                var psfConfig = psfConfigPair.Value;

                //foreach directory that already has a json file do not attempt to add one automatically
                var appConfigPath = appFolderPath.GetConfigJsonPath();
                // A config JSON already in the package leaves the whole folder alone: no launcher
                // files are added and no executable is redirected.
                if (context.FilesInPackage.Contains(appConfigPath))
                    continue;

                foreach (var application in psfConfig.Applications)
                {
                    // Applications are matched to manifest entries by exact Id, and configured
                    // ones with no manifest entry are skipped.
                    var applicationInManifest = context.Manifest.Applications.FirstOrDefault(app => app.Id.Equals(application.Id));
                    if (applicationInManifest != null)
                        applicationInManifest.Executable = PsfHelpers.ReplaceExecutableWithPsfLauncher(applicationInManifest.Executable, context.Request.ProcessorArchitecture);
                }

                var psfLaunchers = PsfHelpers.GetPsfFilePaths(context.Request.ProcessorArchitecture);
                foreach (var psfLauncherFilePath in psfLaunchers)
                {
                    var psfLauncherDest = Path.GetFileName(psfLauncherFilePath);
                    var psfLauncherRelativePath = Path.Combine(appFolderPath, psfLauncherDest);
                    context.PackageWriter?.AddFile(psfLauncherFilePath, psfLauncherRelativePath);
                    context.FilesInPackage.Add(psfLauncherRelativePath);
                }

                var psfConfigStr = psfConfig.PsfConfigToJson();
                using var ms = new MemoryStream();
                using var streamWriter = new StreamWriter(ms);
                streamWriter.Write(psfConfigStr);
                // Flush moves the buffered text into the memory stream, and the rewind lets
                // AddFile read it from the start; both streams are disposed at the end of each
                // loop pass.
                streamWriter.Flush();
                ms.Position = 0;
                context.PackageWriter?.AddFile(ms, appConfigPath);
                context.FilesInPackage.Add(appConfigPath);
            }
        }
    }
}
