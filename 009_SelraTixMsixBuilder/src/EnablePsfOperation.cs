/*
 * Adds Package Support Framework files to the package. Nothing is added if PSF is disabled in the
 * request, a config.json is already packaged, or the config has no applications and no processes.
 * The config comes from the request's config file when given, otherwise from context.PsfConfig.
 * Each PSF application, and its matching full-trust and alias extensions, is pointed at the
 * launcher for its executable's architecture. Runtime files for every architecture seen are added
 * at the package root, plus env-var fixup files when a process uses that DLL. The serialized
 * config is then added to the package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Msix.Psf;

namespace SelraTix.Msix.Builder
{
    internal class EnablePsfOperation : IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            if (context.Request.Psf?.Disable == true)
            {
                return;
            }

            var configJsonPath = PsfHelpers.GetConfigJsonPath();
            // A config.json already among the package files is left as is, and nothing else is
            // added.
            if (context.FilesInPackage.Contains(configJsonPath))
            {
                return;
            }

            // The request's config file replaces the context's config entirely; it is not merged.
            if (context.Request.Psf?.ConfigFile != null)
            {
                var configJsonContent = File.ReadAllText(context.Request.Psf.ConfigFile);
                context.PsfConfig = PsfHelpers.JsonToPsfConfig(configJsonContent);
            }

            var psfConfig = context.PsfConfig;

            if (psfConfig.Applications.IsEmpty() && psfConfig.Processes.IsEmpty())
            {
                return;
            }

            context.ProgressCallback.SetMessage("Adding PSF support...");

            var architecture = MsixHelpers.ConvertArchitecture(context.Request.Platform);
            var psfArchitectures = new HashSet<PsfArchitecture>();

            foreach (var psfApplication in psfConfig.Applications)
            {
                // First throws if no manifest application has this id, so every PSF application id
                // must already exist in the manifest.
                var appInPackage = context.Manifest.Applications
                    .First(app => app.Id.Equals(psfApplication.Id));

                // FilesInRequest maps source path to package path; this reverse lookup finds the
                // source of the application's executable and throws if none matches.
                var sourcePath = context.FilesInRequest
                    .Where(entry => entry.Value.Equals(appInPackage.Executable))
                    .Select(entry => entry.Key)
                    .First();

                var psfArchitecture = PsfHelpers.GetPsfArchitecture(context.FileSources[sourcePath], architecture);
                psfArchitectures.Add(psfArchitecture);

                var psfLauncherName = PsfHelpers.GetPsfLauncherName(psfArchitecture);

                // The extensions are retargeted before the executable is replaced below, because
                // the match compares against its original value.
                appInPackage.Extensions?.Items
                    ?.Where(item => item is Extension20)
                    .Select(item => item as Extension20)
                    .Where(ext => ext.Category == ST_ExtensionCategory_Desktop6.windowsFullTrustApplication)
                    .Where(ext => string.Equals(ext.Executable, appInPackage.Executable,
                        StringComparison.OrdinalIgnoreCase))
                    .ForEach(ext => { ext.Executable = psfLauncherName; });

                appInPackage.Extensions?.Items
                    ?.Where(item => item is Extension18)
                    .Select(item => item as Extension18)
                    .Where(ext => ext.Category == ST_ApplicationExtensionCategory_Uap5.windowsAppExecutionAlias)
                    .Where(ext => string.Equals(ext.Executable, appInPackage.Executable,
                        StringComparison.OrdinalIgnoreCase))
                    .ForEach(ext => { ext.Executable = psfLauncherName; });

                appInPackage.Executable = psfLauncherName;
            }

            // The set removes duplicates, so a file needed by several architectures or
            // applications is added once.
            var resourcesToAdd = new HashSet<string>();
            foreach (var psfArchitecture in psfArchitectures)
            {
                foreach (var runtimeFile in PsfHelpers.GetPsfRuntimeFiles(psfArchitecture))
                {
                    resourcesToAdd.Add(runtimeFile);
                }

                var envVarFixupDll = PsfHelpers.GetPsfEnvVarFixupDllName();
                // The fixup DLL name is compared case-sensitively against every process's fixups,
                // and the check repeats for each architecture.
                if (psfConfig.Processes
                    .Where(process => process.Fixups != null)
                    .Any(process => process.Fixups
                        .Any(fixup => envVarFixupDll.Equals(fixup.Dll))))
                {
                    foreach (var runtimeFile in PsfHelpers.GetPsfEnvVarFixupFiles(psfArchitecture))
                    {
                        resourcesToAdd.Add(runtimeFile);
                    }
                }
            }

            foreach (var resourceToAdd in resourcesToAdd)
            {
                // Resources go to the package root under their file name only.
                var fileName = Path.GetFileName(resourceToAdd);
                // With no package writer, the file is not written, but it is still recorded in
                // FilesInPackage.
                context.PackageWriter?.AddFile(resourceToAdd, fileName);
                context.FilesInPackage.Add(fileName);
            }

            var updatedConfigJsonContent = PsfHelpers.PsfConfigToJson(psfConfig);
            using (var stream = new MemoryStream())
            using (var writer = new StreamWriter(stream))
            {
                writer.Write(updatedConfigJsonContent);
                writer.Flush();
                // The stream is rewound so AddFile reads the JSON from the start; the add happens
                // inside the using block, before the stream is disposed.
                stream.Position = 0;
                context.PackageWriter?.AddFile(stream, configJsonPath);
                context.FilesInPackage.Add(configJsonPath);
            }
        }
    }
}
