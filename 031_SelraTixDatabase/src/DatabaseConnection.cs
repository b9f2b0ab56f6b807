/*
 * Keeps two handles on one installer file: the original, opened read-only, and a temp copy, opened
 * in transact mode, which takes all edits. Commit writes the temp copy and copies it over the
 * original or another target, then reopens both. Rollback discards the copy and makes a new one.
 * Close ends the connection and deletes the temp file. Every operation that closes the temp
 * package first closes the open views of all tables of the owning database.
 */
using System;
using System.IO;
using SelraTix.Commons;
using SelraTix.Database.Exceptions;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller.Package;
namespace SelraTix.Database
{
	internal class DatabaseConnection
	{
		/// <summary>
		/// Owning database, used for save metadata and for reaching its tables' views.
		/// </summary>
		private readonly MsiDatabase _msiDatabase;

		internal InstallPackage OriginalDatabase
		{
			get;
			private set;
		}

		internal InstallPackage TempDatabase
		{
			get;
			private set;
		}

		internal string MsiFilePath
		{
			get
			{
				return OriginalDatabase?.FilePath;
			}
		}

		internal string TempMsiFilePath
		{
			get
			{
				return TempDatabase?.FilePath;
			}
		}

		/// <summary>
		/// "Finally closed" means the original handle is closed. TemporalClose without its flag
		/// leaves this false, so callers must ReConnect before they use TempDatabase again.
		/// </summary>
		internal bool IsClosed
		{
			get
			{
				return OriginalDatabase.IsClosed;
			}
		}

		internal bool IsMsp
		{
			get
			{
				// Example: "C:\pkgs\fix.MSP" gives true, because the extension check ignores case.
				return MsiFilePath.IsNotEmpty() && ".msp".Equals(Path.GetExtension(MsiFilePath), StringComparison.OrdinalIgnoreCase);
			}
		}

		internal DatabaseConnection(MsiDatabase msiDatabase, string msiFilePath)
		{
			_msiDatabase = msiDatabase;
			Init(msiFilePath);
		}

		internal void Commit(string target = null)
		{
			if (IsClosed)
			{
				throw new DatabaseException("Cannot commit changes. Database is finally closed.");
			}
			if (TempDatabase.IsClosed)
			{
				throw new DatabaseException("Cannot commit changes. Database is temporarily closed.");
			}
			TempDatabase.SummaryInfo.CreatingApp = _msiDatabase.CreatingAppOnSave;
			TempDatabase.SummaryInfo.LastSavedBy = _msiDatabase.LastSavedByOnSave;
			TempDatabase.SummaryInfo.LastSaveTime = DateTime.Now;
			string originalFilePath = OriginalDatabase.FilePath;
			string tempFilePath = TempDatabase.FilePath;
			CloseTableViews();
			TempDatabase.Commit();
			TempDatabase.Close();
			// Both packages are closed before the copy, so neither file is held open while it is
			// overwritten.
			OriginalDatabase.Close();
			if (target == null)
			{
				target = originalFilePath;
			}
			try
			{
				File.Copy(tempFilePath, target, overwrite: true);
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				// On a failed copy both packages are reopened at their old paths, so the
				// connection stays usable before the exception is raised.
				RestoreConnectionAfterCommit(originalFilePath, tempFilePath);
				throw new RecoveredDatabaseCommitException("Database commit failed due to exception on temp database copy over original.", ex);
			}
			// After a successful copy the target becomes the original. Commit("b.msi") on a
			// connection to a.msi leaves it connected to b.msi with the same temp file.
			RestoreConnectionAfterCommit(target, tempFilePath);
		}

		internal void Refresh()
		{
			if (IsClosed)
			{
				throw new DatabaseException("Cannot refresh. Database is finally closed.");
			}
			// Commits and reopens only the temp package; the original stays open.
			TemporalClose();
			ReConnect();
		}

		internal void Rollback()
		{
			if (IsClosed)
			{
				throw new DatabaseException("Cannot rollback. Database is finally closed.");
			}
			string filePath = OriginalDatabase.FilePath;
			Close();
			// Deletes the current temp copy with its uncommitted edits and copies the original
			// file again.
			Init(filePath);
		}

		internal void TemporalClose(bool closeOriginalDatabase = false)
		{
			CloseTableViews();
			TempDatabase.Commit();
			TempDatabase.Close();
			if (closeOriginalDatabase)
			{
				OriginalDatabase.Close();
			}
		}

		internal void ReConnect()
		{
			if (TempDatabase.IsClosed)
			{
				// The same temp path is reopened, and its working and source directories point at
				// the original's folder, as in Init.
				TempDatabase = new InstallPackage(TempDatabase.FilePath, DatabaseOpenMode.Transact);
				TempDatabase.WorkingDirectory = Path.GetDirectoryName(MsiFilePath);
				TempDatabase.SourceDirectory = Path.GetDirectoryName(MsiFilePath);
			}
			if (OriginalDatabase.IsClosed)
			{
				OriginalDatabase = new InstallPackage(OriginalDatabase.FilePath, DatabaseOpenMode.ReadOnly);
			}
		}

		internal void Replace(string replacementPath)
		{
			if (IsClosed)
			{
				throw new DatabaseException("Cannot replace. Database is finally closed.");
			}
			string filePath = TempDatabase.FilePath;
			CloseTableViews();
			TempDatabase.Close();
			// The replacement file is opened directly, not copied. From here on it is the temp
			// database, so a later Close deletes it.
			DeleteDatabaseOnDisk(filePath);
			TempDatabase = new InstallPackage(replacementPath, DatabaseOpenMode.Transact);
			TempDatabase.WorkingDirectory = Path.GetDirectoryName(MsiFilePath);
			TempDatabase.SourceDirectory = Path.GetDirectoryName(MsiFilePath);
		}

		internal void Close()
		{
			if (IsClosed)
			{
				throw new DatabaseException("Database is already finally closed.");
			}
			string filePath = TempDatabase.FilePath;
			CloseTableViews();
			TempDatabase.Close();
			OriginalDatabase.Close();
			// Only the temp file is deleted; the original file on disk is left as it was.
			DeleteDatabaseOnDisk(filePath);
		}

		private void Init(string msiFilePath)
		{
			string tempFilePath = AppTempDirManager.GetTempFilePath();
			if (".msp".Equals(Path.GetExtension(msiFilePath), StringComparison.OrdinalIgnoreCase))
			{
				// Patch copies keep the .msp extension; other copies use the temp path as
				// returned.
				tempFilePath += ".msp";
			}
			File.Copy(msiFilePath, tempFilePath, overwrite: true);
			FileInfo fileInfo = new FileInfo(tempFilePath);
			if (fileInfo.IsReadOnly)
			{
				// A read-only attribute copied from the source is cleared so the temp copy can be
				// written in transact mode.
				fileInfo.IsReadOnly = false;
			}
			OriginalDatabase = new InstallPackage(msiFilePath, DatabaseOpenMode.ReadOnly);
			TempDatabase = new InstallPackage(tempFilePath, DatabaseOpenMode.Transact);
			TempDatabase.WorkingDirectory = Path.GetDirectoryName(msiFilePath);
			TempDatabase.SourceDirectory = Path.GetDirectoryName(msiFilePath);
		}

		private void CloseTableViews()
		{
			_msiDatabase.Tables.ForEach(delegate(MsiDataTable table)
			{
				table.CloseView();
			});
		}

		private void DeleteDatabaseOnDisk(string databasePath)
		{
			if (File.Exists(databasePath))
			{
				File.Delete(databasePath);
			}
		}

		private void RestoreConnectionAfterCommit(string originalDb, string tempDb)
		{
			OriginalDatabase = new InstallPackage(originalDb, DatabaseOpenMode.ReadOnly);
			TempDatabase = new InstallPackage(tempDb, DatabaseOpenMode.Transact);
			TempDatabase.WorkingDirectory = Path.GetDirectoryName(originalDb);
			TempDatabase.SourceDirectory = Path.GetDirectoryName(originalDb);
		}
	}
}
