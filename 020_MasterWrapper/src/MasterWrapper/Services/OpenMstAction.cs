/*
 * Reports the transform's file name through the optional progress callback, then applies the
 * transform to the database that MsiDatabaseManager currently returns.
 */
using System.IO;
using SelraTix.Commons;
using SelraTix.Database;

namespace MasterWrapper.Services; 

/// Applies an .mst transform to the opened package.
internal class OpenMstAction : IOpenDatabaseAction {

    public void Execute(OpenDatabaseFiles files, ProgressCallback? progress) {
        progress?.SetMessage($"Applying transform: {Path.GetFileName(files.MstPath)}");
        MsiDatabaseManager.GetDatabase().ApplyTransform(files.MstPath);
    }

    /// <summary>
    /// The action is skipped when no transform path was given.
    /// </summary>
    public bool IsSupported(OpenDatabaseFiles files) => files.MstPath.IsNotEmpty();
    public int Order() => 0;
}
