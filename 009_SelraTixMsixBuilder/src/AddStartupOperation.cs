/*
 * Adds a startup task extension to the manifest for each OnLogin entry in the request and ignores
 * other startup types. ProcessOnLoginStartup requires the executable to be mapped in
 * FilesInRequest and present in FilesInPackage. It then reuses an application with the same
 * executable, arguments and working directory. Otherwise it creates one with a visual element kept
 * out of the app list, plus the elevation capability and PSF setup when needed. The task extension
 * is appended to that application and the applications array is written back.
 */
using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Package;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SelraTix.Msix.Builder
{
    internal class AddStartupOperation : IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            if (context.Request.Startup.IsEmpty())
                return;

            context.ProgressCallback.SetMessage("Adding startup configuration...");

            foreach(Startup startup in context.Request.Startup)
            {
                if(startup.Type == StartupType.OnLogin)
                {
                    ProcessOnLoginStartup(context, startup);
                }
            }
        }

        private void ProcessOnLoginStartup(MsixBuildContext context, Startup startup)
        {
            // Entries whose executable has no package mapping are dropped without notice.
            if (!context.FilesInRequest.TryGetValue(startup.Executable, out string executableAsMsixPath))
            {
                return;
            }

            if (!context.FilesInPackage.Contains(executableAsMsixPath))
            {
                return;
            }

            // The executable's file name without extension serves as the task id, the task display
            // name and the base of a new application Id.
            string taskId = Path.GetFileNameWithoutExtension(startup.Executable);

            string workingDirAsMsixPath = context.PathConverter.ConvertPathToMsixPath(startup.WorkingDirectory); // normalize paths.

            // application level startup task configuration.
            var applications = context.Manifest.Applications != null ? context.Manifest.Applications.ToList() : new List<CT_ApplicationsApplication>();
            // Reuse needs the executable and working directory to match ignoring case, and the
            // arguments to match case-sensitively through SafeToString.
            CT_ApplicationsApplication application = applications.Where(app => string.Equals(executableAsMsixPath, app.Executable, System.StringComparison.OrdinalIgnoreCase))
                .Where(app => string.Equals(app.Parameters1.SafeToString(), startup.Arguments.SafeToString()))
                .Where(app => string.Equals(MsixHelpers.GetApplicationWorkingDirectory(context, app), workingDirAsMsixPath, System.StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();
            if (application == null)
            {
                application = new CT_ApplicationsApplication
                {
                    Id = MsixFormatHelpers.FormatApplicationId(context.Manifest, taskId),
                    Executable = executableAsMsixPath,
                    EntryPoint = @"Windows.FullTrustApplication",
                    Parameters1 = MsixFormatHelpers.FormatToNullWhenEmpty(startup.Arguments)
                };

                // extract icon from executable.
                var executablePath = context.FileSources[startup.Executable];
                // The version info of the source file on disk supplies the product name, used as
                // both display name and description; the icon is also taken from that file.
                var versionInfo = FileVersionInfo.GetVersionInfo(executablePath);

                // ST_AppListEntry.none keeps this application out of the app list.
                MsixVisualElementHandler.AddVisualElement(context, application, versionInfo.ProductName, versionInfo.ProductName, null, IconSource.FromPath(executablePath), ST_AppListEntry.none);

                applications.Add(application);

                bool requestElevation = MsixHelpers.CheckUACElevation(context, executablePath);
                if (requestElevation)
                {
                    // we need to add the 'AllowElevation' capability otherwise the response UAC flag is ignored!
                    MsixHelpers.AddAllowElevationCapability(context.Manifest);
                }

                // A PSF application is added when either arguments or a working directory is set.
                if (startup.Arguments.IsNotEmpty() || workingDirAsMsixPath.IsNotEmpty())
                {
                    MsixHelpers.AddPsfApplication(context, application, workingDirAsMsixPath, requestElevation);
                }
            }

            // This runs for reused and new applications alike, so a reused application gains one
            // more startup task for each matching entry.
            application.Extensions ??= new CT_ApplicationExtensions();

            var extensions = application.Extensions.Items != null ? application.Extensions.Items.ToList() : new List<object>();

            var windowsExtension = new Extension18()
            {
                Category = ST_ApplicationExtensionCategory_Uap5.windows_startupTask,
                Executable = executableAsMsixPath,
                EntryPoint = @"Windows.FullTrustApplication"
            };

            // The task is enabled, and EnabledSpecified makes the serializer write the Enabled
            // value.
            var startupTask = new CT_StartupTask1()
            {
                TaskId = taskId,
                EnabledSpecified = true,
                Enabled = true,
                DisplayName = taskId
            };
            windowsExtension.Item = startupTask;

            extensions.Add(windowsExtension);

            application.Extensions.Items = extensions.ToArray();

            // Written back in every case, since a new application exists only in the local list
            // until this point.
            context.Manifest.Applications = applications.ToArray();
        }
    }
}
