/*
 * Decides which chosen files make up one database to open, then opens it through registered open
 * actions. CollectDatabaseFiles first throws on unsupported or repeated extensions. It then maps
 * the files to paths, and for a lone transform it searches that transform's folder or asks the
 * user for the database. OpenDatabase passes the result to each IOpenDatabaseAction from the
 * default container that supports it, in ascending Order.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MasterWrapper.Services;

public class OpenDatabaseService
{
    /// <summary>
    /// Extensions are lowercased before they are compared with this list, so its entries must be
    /// lowercase.
    /// </summary>
    private static readonly List<string> SupportedExtensions = [".msi", ".mst", ".msp"];

    private readonly IDialogManager _dialogManager;

    public OpenDatabaseService(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    public async Task<OpenDatabaseFiles> CollectDatabaseFiles(IEnumerable<string> filePaths)
    {
        // An empty list passes validation and reaches the last branch, giving an incomplete
        // result.
        ValidateAgainstSupportedFiles(filePaths);

        var dbFiles = new OpenDatabaseFiles();

        if (filePaths.Count() == 1 && IsPathOfExtension(filePaths.ElementAt(0), ".msi"))
        {
            dbFiles = new OpenDatabaseFiles
            {
                MsiPath = filePaths.ElementAt(0),
                CollectionCompleted = true
            };
        }
        else if (filePaths.Count() == 1 && IsPathOfExtension(filePaths.ElementAt(0), ".msp"))
        {
            // A single patch file is stored in MsiPath, so it opens through the same path as a
            // database.
            dbFiles = new OpenDatabaseFiles
            {
                MsiPath = filePaths.ElementAt(0),
                CollectionCompleted = true
            };
        }
        else if (filePaths.Count() == 1 && IsPathOfExtension(filePaths.ElementAt(0), ".mst"))
        {
            var mstPath = filePaths.ElementAt(0);

            var msiPath = await SelectMsiPathForTransform(mstPath);

            // If no database was found or the picker was cancelled, the empty result with
            // CollectionCompleted false is returned.
            if (msiPath.IsNotEmpty())
            {
                dbFiles = new OpenDatabaseFiles
                {
                    MsiPath = msiPath,
                    MstPath = mstPath,
                    CollectionCompleted = true
                };
            }
        }
        else
        {
            // For several files, the first .msi and the first .mst are paired. If either is
            // missing, both paths stay null, e.g. app.msi plus fix.msp gives an incomplete result.
            var firstMsiFile = filePaths.Where(path => IsPathOfExtension(path, ".msi")).FirstOrDefault();

            var firstMstFile = filePaths.Where(path => IsPathOfExtension(path, ".mst")).FirstOrDefault();

            if (firstMsiFile.IsNotEmpty() && firstMstFile.IsNotEmpty())
            {
                dbFiles = new OpenDatabaseFiles
                {
                    MsiPath = firstMsiFile,
                    MstPath = firstMstFile,
                    CollectionCompleted = true
                };
            }
        }

        return dbFiles;
    }

    public void OpenDatabase(OpenDatabaseFiles files, ProgressCallback progress)
    {
        // Actions come from Ioc.Default rather than the constructor. Each action's IsSupported
        // decides whether it runs for these files.
        Ioc.Default
            .GetServices<IOpenDatabaseAction>()
            .Where(action => action.IsSupported(files))
            .OrderBy(action => action.Order())
            .ForEach(action => action.Execute(files, progress));
    }

    private bool IsPathOfExtension(string path, string expectedExtension)
    {
        // Both sides are lowercased, so "SETUP.MSI" matches ".msi".
        return expectedExtension.ToLower().Equals(Path.GetExtension(path).ToLower());
    }

    private void ValidateAgainstSupportedFiles(IEnumerable<string> filePaths)
    {
        // Except returns distinct values. a.txt and b.txt give ".txt extension is not supported.",
        // while a.txt and b.zip give ".txt, .zip extensions are not supported.".
        var notSupportedExtensions = filePaths
            .Select(path => Path.GetExtension(path).ToLower())
            .Except(OpenDatabaseService.SupportedExtensions).ToList();

        if (notSupportedExtensions.Count() > 0)
        {
            var verb = notSupportedExtensions.Count() > 1 ? "are" : "is";

            var pluralSuffix = notSupportedExtensions.Count() > 1 ? "s" : string.Empty;

            throw new AppRuntimeException($"{string.Join(", ", notSupportedExtensions)} extension{pluralSuffix} {verb} not supported.");
        }

        // Extensions are grouped as written, so a.msi and b.msi throw here.
        var duplicatedExtensions = filePaths.GroupBy(path => Path.GetExtension(path))
            .Where(x => x.Count() > 1);

        if (duplicatedExtensions.Count() > 0)
        {
            throw new AppRuntimeException($"Multiple files with same extension were requested to be opened. Operation is not supported.");
        }
    }

    private async Task<string> SelectMsiPathForTransform(string mstFilePath)
    {
        var fileWithoutExtension = Path.GetFileNameWithoutExtension(mstFilePath);

        var files = Directory.GetFiles(Path.GetDirectoryName(mstFilePath));

        string msiFile;

        // If the transform's folder holds exactly one .msi, it is used whatever its name.
        // Otherwise only an .msi with the same base name counts, e.g. app.mst picks app.msi.
        if (files.Where(x => Path.GetExtension(x).ToLower() == ".msi").Count() == 1)
        {
            msiFile = files.Where(x => Path.GetExtension(x).ToLower() == ".msi").SingleOrDefault();
        }
        else
        {
            msiFile = files.SingleOrDefault(x => Path.GetFileNameWithoutExtension(x) == fileWithoutExtension && Path.GetExtension(x).ToLower() == ".msi");
        }

        if (msiFile.IsEmpty())
        {
            // With no match, the user picks a file; cancelling gives null, which the caller treats
            // as empty.
            var file = await _dialogManager.PickFile([".msi"]);

            msiFile = file?.Path;
        }

        return msiFile;
    }
}
