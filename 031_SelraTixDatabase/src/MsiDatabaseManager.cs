/*
 * Keeps one process-wide MsiDatabase and guards it, so only one database can be open at a time.
 * OpenDatabase refuses a second open, GetDatabase returns the instance only while it is open, and
 * CloseDatabase closes it and then clears the temp directories. NewDatabase works on files alone
 * and does not touch the held instance.
 */
namespace SelraTix.Database;

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using SelraTix.Commons;
using SelraTix.Database.Exceptions;

using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller.Package;

public static class MsiDatabaseManager
{
    /// <summary>
    /// Created once and never reassigned here, so every open and close goes through this same
    /// object.
    /// </summary>
    private static MsiDatabase _database = new();

    /// <summary>
    /// Create a new database from a blank template
    /// </summary>
    public static void NewDatabase(string path, string from)
    {
        // Overwrite is true, so an existing file at path is replaced.
        File.Copy(from, path, true);

        // Overwrite the read-only file we just got from the template
        FileInfo fileInfo = new FileInfo(path);
        if (fileInfo.IsReadOnly)
        {
            fileInfo.IsReadOnly = false;
        }
        // Change Product Code when creating a new database
        InstallPackage installPackage = new(path, DatabaseOpenMode.Transact);
        // Fresh GUIDs keep the new package from sharing its identity with the template or with
        // other packages made from it.
        installPackage.Property[MsiDatabaseConstants.ProductCode] = MsiDatabaseUtils.GenerateGuid();
        installPackage.Property[MsiDatabaseConstants.UpgradeCode] = MsiDatabaseUtils.GenerateGuid();

        // Change summary information
        installPackage.SummaryInfo.RevisionNumber = MsiDatabaseUtils.GenerateGuid();
        installPackage.SummaryInfo.CreateTime = DateTime.Now;
        installPackage.SummaryInfo.LastSaveTime = DateTime.Now;
        installPackage.SummaryInfo.CreatingApp = "SelraTix " + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        installPackage.SummaryInfo.LastSavedBy = Environment.UserName;
        installPackage.SummaryInfo.LastPrintTime = DateTime.Now;

        // Commit must come before Close, because changes not committed in transact mode are
        // discarded when the package closes.
        installPackage.Commit();
        installPackage.Close();
    }

    /// <summary>
    /// Opens a database
    /// </summary>
    public static void OpenDatabase(string msiFilePath, ProgressCallback callback = null)
    {
        if (_database.IsOpened)
        {
            throw new DatabaseException("Error while opening database. Database is already opened.");
        }
        _database.OpenDatabase(msiFilePath, callback);
    }

    /// <summary>
    /// Closes a database
    /// </summary>
    public static void CloseDatabase()
    {
        if (_database.IsOpened)
        {
            _database.Close();

            // Temp directories are cleared only after a database that was open has been closed.
            AppTempDirManager.ClearTempDirs();
        }
    }

    public static MsiDatabase GetDatabase()
    {
        if (_database.IsOpened)
        {
            return _database;
        }
        return null;
    }

    public static string ResponseTransform(string msiPath)
    {
        // Forwarded without checking IsOpened.
        return _database.ResponseTransform(msiPath);
    }

    public static bool IsDatabaseOpened()
    {
        return _database.IsOpened;
    }
}
