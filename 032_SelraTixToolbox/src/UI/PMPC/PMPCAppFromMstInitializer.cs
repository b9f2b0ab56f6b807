/*
 * Finds the MSI that an MST transform belongs to and returns that MSI's database with the
 * transform applied, replacing the base initializer's database-opening step. A single MSI beside
 * the MST is used directly. When the folder has none, the user picks one. Too many MSIs, a
 * dismissed picker or a file from another folder throws PMPCAppInitializationCancelledException.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.WinUI.Commons.Dialogs;

namespace SelraTix.Toolbox.UI.PMPC;

internal class PMPCAppFromMstInitializer(IDialogManager dialogManager) : PMPCAppFromMsiDatabaseInitializer
{
    protected override async Task<MsiDatabase> OpenDatabaseAsync(string mstPath)
    {
        var msiFiles = await Task.Run(() =>
        {
            var files = Directory.EnumerateFiles(Path.GetDirectoryName(mstPath)!, "*.msi", SearchOption.TopDirectoryOnly);

            // Take(2) stops counting at a second match, so large folders aren't fully scanned;
            // zero or one MSI passes and two or more cancel.
            if (files.Take(2).Count() <= 1) return files;
            throw new PMPCAppInitializationCancelledException("Multiple MSI files were detected in the folder. Please ensure that there is only one MSI file in the folder. Please note that all files in the same folder will be uploaded to Patch My PC.");
        });

        string msiPath;
        if (msiFiles.Any())
        {
            msiPath = msiFiles.First();
        }
        else
        {
            // Reached only when the folder holds no MSI; a null pick or empty path cancels.
            var file = await dialogManager.PickFile(".msi");
            if (file is null || file.Path.IsEmpty())
            {
                throw new PMPCAppInitializationCancelledException();
            }

            msiPath = file.Path;
            // Directory names are compared as plain strings, so the picked MSI must be in exactly
            // the MST's folder.
            if (Path.GetDirectoryName(mstPath) != Path.GetDirectoryName(msiPath))
            {
                throw new PMPCAppInitializationCancelledException("MSI and MST file must be in the same folder.");
            }
        }

        var msiDatabase = await Task.Run(() =>
        {
            // Runs on a worker thread, and the MSI must be opened before the transform can be
            // applied to it.
            var database = new MsiDatabase();
            database.OpenDatabase(msiPath);
            database.ApplyTransform(mstPath);
            return database;
        });
        return msiDatabase;
    }
}
