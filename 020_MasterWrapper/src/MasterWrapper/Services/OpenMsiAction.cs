/*
 * Opens the database at MsiPath through MsiDatabaseManager when that path is non-empty. Its
 * int.MinValue Order puts it ahead of any action with a larger Order.
 */
using SelraTix.Commons;
using SelraTix.Database;

namespace MasterWrapper.Services;

class OpenMsiAction : IOpenDatabaseAction
{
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
