/*
 * Opens the base MSI for an MST and applies the transform, so the shared initializer reads the
 * transformed tables. The MSI is taken from the transform's folder, or picked by the user when the
 * folder holds none. Initialization is cancelled with an exception when there are several MSIs,
 * when the picker is dismissed, or when the picked file is in another folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Intune.Config;
using SelraTix.WinUI.Commons.Dialogs;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneAppFromMstInitializer : IntuneAppFromMsiDatabaseInitializer
{
    private readonly IDialogManager _dialogManager;

    public IntuneAppFromMstInitializer(IDialogManager dialogManager,
        IIntunePackageTemplateSettings intunePackageTemplateSettings) : base(dialogManager,
        intunePackageTemplateSettings)
    {
        _dialogManager = dialogManager;
    }

    protected override async Task<MsiDatabase> OpenDatabaseAsync(string mstPath)
    {
        string msiPath = await Task.Run(() =>
        {
            // The folder scan runs on the thread pool; more than one MSI throws before any
            // database is opened.
            string[] msiFiles = Directory.EnumerateFiles(
                Path.GetDirectoryName(mstPath)!, "*.msi", SearchOption.TopDirectoryOnly).ToArray();
            if (msiFiles.Take(2).Count() > 1)
            {
                throw new IntuneAppInitializationCancelledException(
                    "Multiple MSI files were detected in the folder. " +
                    "Please ensure that there is only one MSI file in the folder. " +
                    "Please note that all files in the same folder will be uploaded to Intune.");
            }

            return msiFiles.FirstOrDefault();
        });
        // The picker is shown only when the folder has no MSI; a null result or an empty path
        // throws a cancellation exception that carries no message.
        if (msiPath.IsEmpty())
        {
            Microsoft.Windows.Storage.Pickers.PickFileResult result =
                await _dialogManager.PickFile(".msi");

            if (result == null || result.Path.IsEmpty())
            {
                throw new IntuneAppInitializationCancelledException();
            }

            msiPath = result.Path;
            // The install command built later refers to the MSI and MST by file name only, so a
            // picked MSI must share the transform's folder.
            if (Path.GetDirectoryName(mstPath) != Path.GetDirectoryName(msiPath))
            {
                throw new IntuneAppInitializationCancelledException(
                    "MSI and MST file must be in the same folder.");
            }
        }

        return await Task.Run(() =>
        {
            // The transform is applied before the database is returned, so every table read in
            // InitAsync sees the transformed values.
            var database = new MsiDatabase();
            database.OpenDatabase(msiPath);
            database.ApplyTransform(mstPath);
            return database;
        });
    }
}
