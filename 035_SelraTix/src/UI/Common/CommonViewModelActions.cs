/*
 * Turns user-selected files and folders into MSI file entries, imports them into the database and
 * can build the affected CAB archives straight after. AddFiles gets paths from a file dialog and
 * passes them to AddDirectoriesAndFiles. That method first scans the paths in the background with
 * PathReferenceContext and warns about any file that is too large. When real files were found, it
 * asks for cabinet options before importing. Application events are held back during the import
 * and released in a finally block, followed by a modified-files event and, if CABs were built, a
 * build event.
 */
using System.Linq;
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Commons.Events;
using SelraTix.Events;
using SelraTix.Msi.Builder;
using SelraTix.Package;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;
using SelraTix.Models;
using CompressionLevel = SelraTix.Database.CompressionLevel;

namespace SelraTix.UI.Common;

/// <summary>
/// Expands a list of top-level paths into source/target pairs, recursing into folders and leaving
/// out files that are too large.
/// </summary>
public class PathReferenceContext
{
    /// <summary>
    /// Paths of files of int.MaxValue bytes or more; these are reported to the user and never added
    /// to PathReferences.
    /// </summary>
    public List<string> LargeFileList { get; private set; } = [];

    public List<FileSystemEntry> PathReferences { get; private set; } = [];

    /// <summary>
    /// Each top-level path maps to targetDir plus its own name, and a folder's contents keep their
    /// relative layout beneath that target.
    /// </summary>
    public PathReferenceContext(IEnumerable<string> paths, string targetDir)
    {
        foreach (var path in paths)
        {
            var fileName = Path.GetFileName(path);
            var combinedTargetPath = Path.Combine(targetDir, fileName);

            if (ValidFileExistsAtPath(path))
            {
                PathReferences.Add(new FileSystemEntry
                {
                    SourcePath = path,
                    TargetPath = combinedTargetPath
                });

                // A folder keeps its own entry and also adds every nested file and subfolder found
                // by the recursive enumeration.
                if ((File.GetAttributes(path)).HasFlag(FileAttributes.Directory))
                {
                    // collect all subfiles
                    foreach (var subfile in Directory.EnumerateFileSystemEntries(path, "*", SearchOption.AllDirectories))
                    {
                        // cut off original path to get relative name
                        var relativeName = subfile.Substring(path.Length).TrimStart(Path.DirectorySeparatorChar);
                        // For path C:\a\dir and subfile C:\a\dir\sub\f.txt, the substring is
                        // \sub\f.txt, trimmed to sub\f.txt, giving a target of
                        // targetDir\dir\sub\f.txt.
                        var generatedTargetPath = Path.Combine(combinedTargetPath, relativeName);

                        if (ValidFileExistsAtPath(subfile))
                        {
                            PathReferences.Add(new FileSystemEntry
                            {
                                SourcePath = subfile,
                                TargetPath = generatedTargetPath
                            });
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True once at least one regular file under the size limit has been seen; folders alone leave
    /// it false.
    /// </summary>
    public bool HasFiles { get; private set; }

    /// <summary>
    /// Returns false only for an oversized file, which it also records in LargeFileList; folders
    /// and smaller files return true.
    /// </summary>
    public bool ValidFileExistsAtPath(string path)
    {
        if (!(File.GetAttributes(path).HasFlag(FileAttributes.Directory)))
        {
            FileInfo fileInfo = new FileInfo(path);

            // int.MaxValue is 2,147,483,647 bytes, so a file of exactly that size is already
            // rejected.
            if (fileInfo.Length >= int.MaxValue)
            {
                LargeFileList.Add(path);
                return false;
            }

            HasFiles = true;
        }

        return true;
    }
}

public class CommonViewModelActions
{
    /// <summary>
    /// Links are not resolved, so a selected shortcut is passed on as the shortcut file itself.
    /// </summary>
    public async Task AddFiles(string targetDir,  string? componentKey = null)
    {
        OpenFileDialog selector = new()
        {
            Multiselect = true,
            DereferenceLinks = false
        };

        if (selector.ShowDialog() != true ||
            selector.FileNames.Length == 0)
        {
            return;
        }

        await AddDirectoriesAndFiles(selector.FileNames.ToList(), targetDir, componentKey);
    }

    /// <summary>
    /// Scans the paths, asks for cabinet options when there are files, imports the entries and
    /// optionally builds the touched CABs, all under progress dialogs.
    /// </summary>
    public async Task AddDirectoriesAndFiles(ICollection<string> paths, string targetDir, string? componentKey = null)
    {
        // These defaults stay in force when only folders or oversized files were given, because
        // the options dialog is then skipped and no build can happen.
        var cabinetName = string.Empty;
        var buildAction = CabBuildOptionsWindowAction.BuildLater;
        var compressionLevel = default(CompressionLevel);
        var updateExistingFiles = false;
        var maxArchiveSize = (long) 0;

        PathReferenceContext pathReferenceContext = await ActionWithProgressDialog.Create()
            .WithInitialMessage("Checking Files")
            .InvokeBackground(_ => new PathReferenceContext(paths, targetDir));

        await ShowFilesOver2GBWarning(pathReferenceContext);

        var hasFiles = pathReferenceContext.HasFiles;

        if (hasFiles)
        {
            var cabOptions = new CabBuildOptionsViewModel();
            WindowManager.CreateWindow<CabBuildOptionsWindow>(cabOptions);
            cabOptions.ShowModalWindow();

            if (cabOptions.SelectedAction != CabBuildOptionsWindowAction.Cancel)
            {
                cabinetName = cabOptions.SelectedCabinet;
                buildAction = cabOptions.SelectedAction;
                compressionLevel = cabOptions.SelectedCompressionLevel;
                maxArchiveSize = cabOptions.SelectedArchiveSizeInBytes;
                updateExistingFiles = cabOptions.UpdateExistingFiles;
            }
            else
            {
                // Cancelling the options dialog stops the whole action before anything is
                // imported.
                return;
            }
        }

        await ActionWithProgressDialog.Create().WithoutDelay()
            .WithInitialMessage("Preparing to add directories and files...").InvokeBackground(awpd =>
            {
                var registryModified = false;
                var cabsBuilt = false;

                try
                {
                    // Application events are silenced for this thread during the import, and the
                    // finally block re-enables them.
                    DependencyManager.Find<ApplicationEventManager>().SuppressEventForThread<ApplicationEvent>();
                    var buildSettings = new MsiBuildSettings
                    {
                        FileImportSettings = new FileImportSettings()
                        {
                            UpdateExistingFiles = updateExistingFiles,
                            SingleComponent = componentKey,
                            HandlePerUserFiles = true
                        },
                        ProgressCallback = awpd.ProgressCallback
                    };

                    MsiPackage package = new MsiPackage
                    {
                        FileSystemEntries = pathReferenceContext.PathReferences,
                        CabName = cabinetName
                    };

                    var result = DependencyManager.Find<FileImportService>().ImportFiles(package, buildSettings);
                    awpd.ProgressCallback.SetMessage("Validating errors that occurred during file import...");
                    registryModified = result.RegistryModified;
                    var continueWithBuild = true;

                    // The error window's answer sets continueWithBuild, which can stop the CAB
                    // build that follows.
                    if (result.Errors.IsNotEmpty())
                    {
                        var viewModel = new FileImportErrorViewModel(result.Errors);

                        // show only if something went wrong
                        new Action(() =>
                        {
                            WindowManager.CreateWindow<FileImportErrorWindow>(viewModel);
                            viewModel.ShowModalWindow();
                            continueWithBuild = viewModel.ContinueWithBuild;
                        }).RunOnUIThread();
                    }

                    if (hasFiles &&
                        buildAction == CabBuildOptionsWindowAction.BuildNow &&
                        continueWithBuild)
                    {
                        awpd.ProgressCallback.SetMessage("Preparing for build...");
                        awpd.ResetToIntermediate();

                        MsiDataTable mediaTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Media");
                        var mediasForSequence = new SafeKeyAccessDictionary<long, string>();
                        // Media rows are ordered by LastSequence and every sequence number is
                        // mapped to its cabinet; with rows ending at 3 (cab A) and 7 (cab B),
                        // sequences 1 to 3 map to A and 4 to 7 map to B.
                        long currentSequence = 1;

                        // find out cabs compatible with this import
                        foreach (var row in mediaTable.Rows.Where(row => row["LastSequence"].Value != null)
                                     .OrderBy(row => row["LastSequence"].Value.ToLong()).ToList())
                        {
                            var lastSequence = row["LastSequence"].Value.ToLong();

                            for (; currentSequence <= lastSequence; currentSequence++)
                            {
                                mediasForSequence[currentSequence] = row["Cabinet"].ValueAsString();
                            }
                        }

                        // Only added or updated File rows that carry a Sequence are looked up, so
                        // each one names the cabinet that holds it.
                        var filesWithFinalSequence = result.AddedFiles.Union(result.UpdatedFiles)
                            .Where(row => row["Sequence"].Value != null).ToList();
                        var mediaNames = filesWithFinalSequence
                            .Select(row => mediasForSequence[row["Sequence"].Value.ToLong()]).ToList();

                        // A Media row is rebuilt only when at least one imported file maps to its
                        // cabinet.
                        List<MsiDataRow> rowsForBuilding = mediaTable.Rows
                            .Where(row => mediaNames.Contains(row["Cabinet"].ValueAsString())).ToList();

                        if (rowsForBuilding.IsNotEmpty())
                        {
                            var cabBuildRequests = rowsForBuilding.Select(media =>
                                new CabBuildRequest(media, compressionLevel, maxArchiveSize));
                            MsiDatabaseManager.GetDatabase()
                                .BuildCabs(cabBuildRequests, awpd.ProgressCallback);
                            cabsBuilt = true;
                            var statusBarModel = new StatusBarUpdateModel(DateTime.Now.ToString("HH:mm:ss"),
                                "CABs built");
                            DependencyManager.Find<GenericStatusBarViewModel>()
                                .UpdateStatusBar(statusBarModel);
                        }
                        else
                        {
                            awpd.ProgressCallback.SetMessage("No new files were added to database. Skipping build...");
                        }
                    }

                    awpd.ProgressCallback.SetMessage("Updating file tree...");
                }
                finally
                {
                    // Runs even when the import throws, so event suppression is always lifted and
                    // listeners refresh with the registry flag.
                    DependencyManager.Find<ApplicationEventManager>().UnsuppressEventForThread<ApplicationEvent>();
                    DependencyManager.Find<ApplicationEventManager>()
                        .PublishEvent(new DirectoriesAndFilesModifiedEvent(registryModified));
                    if (cabsBuilt)
                    {
                        DependencyManager.Find<ApplicationEventManager>().PublishEvent(new CabBuildEvent());
                    }
                }
            });
    }

    /// <summary>
    /// Shows one message listing every oversized file and returns true whether or not there were
    /// any.
    /// </summary>
    public async Task<bool> ShowFilesOver2GBWarning(PathReferenceContext pathReferenceContext)
    {
        if (pathReferenceContext.LargeFileList.IsEmpty())
        {
            return true;
        }

        var warningMsg =
            $"Following files: \n\"{string.Join("\"\n\"", pathReferenceContext.LargeFileList)}\"\n are larger than 2GB. Windows installer does not support single files larger than 2GB.";

        // With a single file the wording changes to singular and the same message layout is used.
        if (pathReferenceContext.LargeFileList.Count == 1)
        {
            warningMsg =
                $"Following file: \n\"{string.Join("\n", pathReferenceContext.LargeFileList)}\"\n is larger than 2GB. Windows installer does not support single files larger than 2GB.";
        }

        await WindowManager.ShowMessageAsync(string.Empty, warningMsg);

        return true;
    }

}
