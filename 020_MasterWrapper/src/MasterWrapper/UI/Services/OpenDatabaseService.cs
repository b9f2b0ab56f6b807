using System.IO;
using System.Collections.Generic;
using SelraTix.Commons;
using SelraTix.Presentation;
using MasterWrapper.UI.Commons;
using System.Linq;
using System;
using SelraTix.Database;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.Updates;

namespace MasterWrapper.UI.Services;

internal class OpenDatabaseService
{
    /// <summary>
    /// Kept lower-case because validation lower-cases each extension before comparing against this
    /// list.
    /// </summary>
    static readonly List<string> SupportedExtensions = new() { ".msi", ".mst", ".msp" };

    /// <summary>
    /// Throws on an unsupported extension or a repeated extension. Returns an instance with
    /// CollectionCompleted false when no usable pair is found, for example .msp with .mst, or no
    /// paths at all.
    /// </summary>
    public OpenDatabaseFiles CollectDatabaseFiles(IEnumerable<string> filePaths)
    {
        // first validate against supported files, do not allow supporting any extensions
        ValidateAgainstSupportedFiles(filePaths);

        var files = new OpenDatabaseFiles();

        // check whether it just an MSI only database
        if (filePaths.Count() == 1 && IsPathOfExtension(filePaths.ElementAt(0), ".msi"))
        {
            files = new OpenDatabaseFiles
            {
                MsiPath = filePaths.ElementAt(0),
                CollectionCompleted = true
            };
        }
        // check whether it just a patch of MSI file
        else if (filePaths.Count() == 1 && IsPathOfExtension(filePaths.ElementAt(0), ".msp"))
        {
            files = new OpenDatabaseFiles
            {
                MsiPath = filePaths.ElementAt(0),
                CollectionCompleted = true
            };
        }
        // check whether only an MST transform is passed, then I need to use open file dialog to search for MSI paired with the MST file
        else if (filePaths.Count() == 1 && IsPathOfExtension(filePaths.ElementAt(0), ".mst"))
        {
            var mstPath = filePaths.ElementAt(0);
            var msiPath = SelectMsiPathForTransform(mstPath);

            // An empty path means no MSI was found, so the result stays incomplete.
            if (msiPath.IsNotEmpty())
            {
                files = new OpenDatabaseFiles
                {
                    MsiPath = msiPath,
                    MstPath = mstPath,
                    CollectionCompleted = true
                };
            }
        }
        // check if MSI+MST is supplied
        else
        {
            // run through all supplied paths and find MSI and MST paths (regardless of the order it was supplied)
            string msiPath = filePaths.Where(path => IsPathOfExtension(path, ".msi")).FirstOrDefault();
            string mstPath = filePaths.Where(path => IsPathOfExtension(path, ".mst")).FirstOrDefault();

            if (msiPath.IsNotEmpty() && mstPath.IsNotEmpty())
            {
                files = new OpenDatabaseFiles
                {
                    MsiPath = msiPath,
                    MstPath = mstPath,
                    CollectionCompleted = true
                };
            }
        }

        return files;
    }

    bool IsPathOfExtension(string path, string expectedExtension)
    {
        // The comparison ignores case, so "Setup.MSI" matches ".msi". A path without an extension
        // yields an empty string and never matches.
        return expectedExtension.ToLower().Equals(Path.GetExtension(path).ToLower());
    }

    void ValidateAgainstSupportedFiles(IEnumerable<string> filePaths)
    {
        // Except also removes duplicates, so ".exe" given twice is reported once in the message.
        List<string> notSupportedExtensions = filePaths.Select(path => Path.GetExtension(path).ToLower())
                                .Except(SupportedExtensions).ToList();

        if (notSupportedExtensions.Count() > 0)
        {
            string are = notSupportedExtensions.Count() > 1 ? "are" : "is";
            string s = notSupportedExtensions.Count() > 1 ? "s" : string.Empty;
            throw new AppRuntimeException($"{string.Join(", ", notSupportedExtensions)} extension{s} {are} not supported.");
        }

        // Only one file per extension is allowed, because CollectionCompleted takes the first .msi
        // and .mst it finds.
        if (filePaths.GroupBy(path => Path.GetExtension(path)).Where(x => x.Count() > 1).Count() > 0)
        {
            throw new AppRuntimeException(@"Multiple files with same extension were requested to be opened. Operation is not supported.");
        }
    }

    /// <summary>
    /// Actions run in ascending Order. OpenMsiAction uses int.MinValue, so the database is opened
    /// before OpenMstAction applies the transform to it.
    /// </summary>
    public void OpenDatabase(OpenDatabaseFiles files, ProgressCallback progress) {
        Ioc.Default.GetServices<IOpenDatabaseAction>()
        .Where(action => action.IsSupported(files))
        .OrderBy(action => action.Order())
        .ForEach(action => action.Execute(files, progress));
    }

    /// <summary>
    /// Picks the MSI for a lone transform. A single MSI in the folder is taken even if its name
    /// differs. Otherwise only an MSI with exactly the same base name is used, and the name
    /// comparison is case-sensitive. If neither is found, the file dialog is opened.
    /// </summary>
    private string SelectMsiPathForTransform(string mstFilePath)
    {
        string fileWithoutExtension = Path.GetFileNameWithoutExtension(mstFilePath);
        // Lists only the transform's own folder, not subfolders.
        string[] allFiles = Directory.GetFiles(Path.GetDirectoryName(mstFilePath));

        string msiFilePath;

        // first check whether the is just one MSI file in the same folder
        if (allFiles.Where(x => Path.GetExtension(x).ToLower() == ".msi").Count() == 1)
        {
            //take the only one
            msiFilePath = allFiles.Where(x => Path.GetExtension(x).ToLower() == ".msi").SingleOrDefault();
        }
        // search for a file that has the same name
        else 
        {
            // search directly for the MSI with same name
            msiFilePath = allFiles.Where(x => Path.GetFileNameWithoutExtension(x) == fileWithoutExtension && Path.GetExtension(x).ToLower() == ".msi").SingleOrDefault();
        }

        // as another option open it as a main directory - as there could be plenty of other MST's in subfolders
        string mainDirectoryPath = Directory.GetParent(mstFilePath).FullName;

        // The dialog starts in the transform's folder.
        if (msiFilePath.IsEmpty()) 
        {
            msiFilePath = WindowManager.OpenFileDialog(".msi", "Windows Installer Files (.msi)|*.msi", mainDirectoryPath);
        }

        return msiFilePath;
    }
}

/// <summary>
/// CollectionCompleted is true only when the paths are enough to open a database.
/// </summary>
internal class OpenDatabaseFiles {
    
    public string MsiPath {
        get; set;
    }

    public string MstPath {
        get; set;
    }

    public bool CollectionCompleted {
        get; set;
    }
}

internal class OpenMsiAction : IOpenDatabaseAction
{
    /// <summary>
    /// Opens the database that later actions, such as OpenMstAction, get from
    /// MsiDatabaseManager.GetDatabase().
    /// </summary>
    public void Execute(OpenDatabaseFiles files, ProgressCallback progress)
    {
        MsiDatabaseManager.OpenDatabase(files.MsiPath, progress);
    }

    public bool IsSupported(OpenDatabaseFiles files)
    {
        return files.MsiPath.IsNotEmpty();
    }

    public int Order()
    {
        return int.MinValue;
    }
}

internal class OpenMstAction : IOpenDatabaseAction
{
    public void Execute(OpenDatabaseFiles files, ProgressCallback progress)
    {
        progress?.SetMessage(string.Concat("Applying transform: ", Path.GetFileName(files.MstPath)));
        // This relies on OpenMsiAction having run first in the same OpenDatabase call.
        MsiDatabaseManager.GetDatabase().ApplyTransform(files.MstPath, revert: false);
    }

    public bool IsSupported(OpenDatabaseFiles files)
    {
        return files.MstPath.IsNotEmpty();
    }

    public int Order()
    {
        return 0;
    }
}

public class DatabaseExecutablesSearchService
{
    /// <summary>
    /// Returns the distinct executable names, without extension, that shortcuts target. The list is
    /// empty when there is no Shortcut table. Exclusions are comma-separated and matched exactly,
    /// without trimming or case folding. For example, "a, b" excludes "a" and " b", but not "b".
    /// </summary>
    public ICollection<string> Search(MsiDatabase database)
    {
        string ignoredProcessesStr = Ioc.Default.GetService<MwAppSettingsConfig>()
                                                .ProcessesToCloseExclusion.SafeToString();

        HashSet<string> ignoredProcesses = new HashSet<string>(ignoredProcessesStr.Split(new[] { ',' }
                        , StringSplitOptions.RemoveEmptyEntries));

        // columns: Shortcut   Directory_    Name     Component_  Target                Arguments  Description  Hotkey  Icon_  IconIndex  ShowCmd  WkDir
        MsiDataTable table = database.FindTable("Shortcut");

        // Rows with an empty Target or an unresolved executable are dropped.
        var result = table?.Rows.Where(row => row["Target"].ValueAsString().IsNotEmpty())
                        .Select(row => MsiShortcutUtils.GetShortcutExecutable(row["Target"].ValueAsString(), row["Component_"].ValueAsString()))
                        .Where(executable => executable.IsNotEmpty())
                        .Select(executable => Path.GetFileNameWithoutExtension(executable))
                        .Where(executable => !ignoredProcesses.Contains(executable))
                        .Distinct()
                        .ToList();

        return result ?? new List<string>();
    }

}
