/*
 * Fills in version-specific details of an app. It runs another initializer on a fresh copy built
 * from the same company and path, then copies selected results back. Conflicting processes are
 * merged. The display name and MSI product code are copied only when a product code is required,
 * while the version and primary installer file are always overwritten.
 */
using System.Linq;
using System.Threading.Tasks;

namespace SelraTix.Toolbox.UI.PMPC;

internal class PMPCAppVersionInitializer : IPMPCAppInitializer
{
    private readonly IPMPCAppInitializer _selectedAppInitializer;

    public PMPCAppVersionInitializer(IPMPCAppInitializer selectedAppInitializer)
    {
        _selectedAppInitializer = selectedAppInitializer;
    }

    public async Task InitAsync(PMPCApp app)
    {
        PMPCApp selectedApp = new PMPCApp(app.Company, app.FullPath);
        await _selectedAppInitializer.InitAsync(selectedApp);
        // If the copy reports no conflicting processes, the original list is left as it was.
        if (selectedApp.Deployment.ConflictingProcesses != null)
        {
            System.Collections.Generic.List<string> conflictingProcesses = new System.Collections.Generic.List<string>();
            if (app.Deployment.ConflictingProcesses != null)
            {
                conflictingProcesses.AddRange(app.Deployment.ConflictingProcesses);
            }
            conflictingProcesses.AddRange(selectedApp.Deployment.ConflictingProcesses);
            // For example, existing {a.exe, b.exe} merged with {b.exe, c.exe} keeps three distinct
            // names.
            app.Deployment.ConflictingProcesses = conflictingProcesses.Distinct().ToArray();
        }

        if (app.Deployment.IsProductCodeRequired)
        {
            app.Detection.AppsAndFeaturesName = selectedApp.Detection.AppsAndFeaturesName;
            app.Deployment.MsiProductCode = selectedApp.Deployment.MsiProductCode;
        }
        app.Detection.Version = selectedApp.Detection.Version;
        app.Deployment.PrimaryInstallerFile = selectedApp.Deployment.PrimaryInstallerFile;
    }
}
