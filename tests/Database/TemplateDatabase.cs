using SelraTix.Database;

namespace SelraTix.Tests.DatabaseEngine;

/// <summary>
/// A new database made from the shipped template in a folder of its own and opened as the one
/// database of MsiDatabaseManager; disposing closes it and removes the folder.
/// </summary>
public sealed class TemplateDatabase : IDisposable
{
    public TemplateDatabase()
    {
        Folder = Directory.CreateTempSubdirectory("db-tests-").FullName;
        Path = System.IO.Path.Combine(Folder, "test.msi");
        MsiDatabaseManager.NewDatabase(Path, System.IO.Path.Combine(AppContext.BaseDirectory, "Default.msi"));
        MsiDatabaseManager.OpenDatabase(Path);
    }

    public string Folder { get; }

    public string Path { get; }

    public MsiDatabase Database => MsiDatabaseManager.GetDatabase();

    /// <summary>
    /// Saves, closes and opens the file again, so what follows reads what was written.
    /// </summary>
    public MsiDatabase SaveAndReopen()
    {
        Database.Save();
        MsiDatabaseManager.CloseDatabase();
        MsiDatabaseManager.OpenDatabase(Path);
        return Database;
    }

    public void Dispose()
    {
        MsiDatabaseManager.CloseDatabase();
        Directory.Delete(Folder, true);
    }
}
