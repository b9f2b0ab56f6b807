/*
 * Opens an MSI for the shared MSI initializer, but first refuses the file when its folder holds
 * another file with the same extension, because the whole folder is uploaded with the app.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SelraTix.Database;
using SelraTix.Intune.Config;
using SelraTix.WinUI.Commons.Dialogs;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneAppFromMsiInitializer : IntuneAppFromMsiDatabaseInitializer
{
    private readonly IIntunePackageTemplateSettings _intunePackageTemplateSettings;

    public IntuneAppFromMsiInitializer(IDialogManager dialogManager,
        IIntunePackageTemplateSettings intunePackageTemplateSettings) : base(dialogManager,
        intunePackageTemplateSettings)
    {
        _intunePackageTemplateSettings = intunePackageTemplateSettings;
    }

    protected override async Task<MsiDatabase> OpenDatabaseAsync(string path)
    {
        return await Task.Run(() =>
        {
            string ext = System.IO.Path.GetExtension(path);
            // Take(2) stops enumerating at the second match. A folder holding setup.msi and
            // other.msi throws a cancellation exception whose message names the extension in
            // capitals, "MSI".
            if (System.IO.Directory.EnumerateFiles(System.IO.Path.GetDirectoryName(path)!, "*" + ext,
                    System.IO.SearchOption.TopDirectoryOnly).Take(2).Count() > 1)
            {
                throw new IntuneAppInitializationCancelledException(
                    $"Multiple {ext.TrimStart('.').ToUpper()} files were detected in the folder. " +
                    $"Please ensure that there is only one {ext.TrimStart('.').ToUpper()} file in the folder. " +
                    $"Please note that all files in the same folder will be uploaded to Intune.");
            }

            // The opened database is returned to InitAsync, which closes it in its finally block.
            var database = new MsiDatabase();
            database.OpenDatabase(path);
            return database;
        });
    }
}
