/*
 * Wraps one Windows Installer database at a time behind a DatabaseConnection that keeps an
 * original database and a writable temporary copy; every edit, import, merge and transform goes
 * into the temporary copy. Opening loads each table through a SELECT view into MsiDataTable
 * objects, then builds foreign keys and indexes across the whole list, and structural changes
 * reload tables the same way. Edits set a pending-changes flag that Save consults: with no
 * transform attached the copy is committed to the MSI, otherwise an MST is generated from the
 * difference between the copy and the original. Merge modules, validation and cleaning briefly
 * close, reopen or replace the connection and then rebuild the tables. Failed saves and cleans go
 * through RecoverFromException, which reloads everything and then rethrows as a recoverable or
 * unrecoverable error.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database.Config;
using SelraTix.Database.Events;
using SelraTix.Database.Exceptions;
using SelraTix.Database.Services;
using SelraTix.Database.Validation;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller.Package;
using MsmMergeTypeLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace SelraTix.Database
{
    /// <summary>
    /// Holds at most one open database: _connection is null before OpenDatabase and after Close,
    /// and most members use it without a null check, so they require an open database.
    /// </summary>
    public class MsiDatabase
    {
        /// <summary>
        /// Maps column CLR types to the MSI SQL type keywords that CreateTableInDatabase writes
        /// into CREATE TABLE; only these four types have a keyword here.
        /// </summary>
        private static readonly IDictionary<Type, string> TypeDescriptor = new SafeKeyAccessDictionary<Type, string>
        {
            { typeof(string), "CHAR" },
            { typeof(short), "SHORT" },
            { typeof(int), "LONG" },
            { typeof(Stream), "OBJECT" }
        };

        /// <summary>
        /// Put ahead of the names from TempDatabase.Tables in PrefillTablesFromTempDb and
        /// RefreshTableByName, so these system tables get a view whether or not that list contains
        /// them.
        /// </summary>
        private static readonly ReadOnlyCollection<string> SystemTablesThatShouldBeShownAlways =
            new List<string>()
            {
                "_Tables", "_Streams", "_Columns", "_Storages"
            }.AsReadOnly();

        /// <summary>
        /// Rebuilt after every reload of _tables, because the keys link table objects that a reload
        /// replaces.
        /// </summary>
        private readonly IMsiForeignKeyBuilder _foreignKeyBuilder;
        private readonly IICEValidator _validator;
        private readonly ICabService _cabService;
        /// <summary>
        /// In-memory copies of the temporary database's tables; FindTable looks names up here.
        /// </summary>
        private readonly MsiDataTableList _tables;
        private readonly MsiSummaryInfo _summaryInfo;

        /// <summary>
        /// Null whenever no database is open; Close sets it back to null.
        /// </summary>
        private DatabaseConnection _connection;
        /// <summary>
        /// Set by DatabaseModified and the code page setter; cleared by Save, SaveAs, Rollback and
        /// Close.
        /// </summary>
        private bool _hasPendingChanges;
        /// <summary>
        /// A non-null value means transform mode: Save then writes an MST to this path and not the
        /// MSI.
        /// </summary>
        private MstFile _mstFile;
        /// <summary>
        /// Non-null only while a WithStorage call is running, which lets nested calls reuse the
        /// open storage.
        /// </summary>
        private IStorage _databaseAsStorage;

        public MsiDatabase()
        {
            _foreignKeyBuilder = new MsiForeignKeyBuilder();
            _validator = new ICEValidator();
            // Both helpers get this instance, so they operate on whichever database is currently
            // open here.
            _cabService = new CabService(this);
            _tables = new MsiDataTableList();
            _summaryInfo = new MsiSummaryInfo(this);

            // Defaults for the summary fields written on save: "SelraTix " plus the assembly file
            // version and the current user name; callers can overwrite both through the setters.
            string fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            CreatingAppOnSave = "SelraTix " + fileVersion;
            LastSavedByOnSave = Environment.UserName;
        }

        public IReadOnlyList<MsiDataTable> Tables => _tables.AsReadOnly();

        /// <summary>
        /// Empty string, not null, when nothing is open.
        /// </summary>
        public string MsiFilePath => _connection?.MsiFilePath ?? string.Empty;

        /// <summary>
        /// Dereferences _mstFile with no check, so it is only valid while IsTransform is true.
        /// </summary>
        public string MstFilePath => _mstFile.Path;

        public bool HasPendingChanges => _hasPendingChanges;

        public bool IsTransform => _mstFile != null;

        /// <summary>
        /// A null connection gives null == false, which is false, so a closed database reports
        /// false.
        /// </summary>
        public bool IsOpened => _connection?.IsClosed == false;

        public MsiSummaryInfo SummaryInfo => _summaryInfo;

        public int DatabaseCodePage
        {
            get
            {
                // Read from the temporary copy, so it reflects unsaved code page changes.
                return _connection.TempDatabase.CodePage;
            }

            set
            {
                // Kept so that a rejected value can be put back before the exception leaves the
                // setter.
                int oldCodePage = _connection.TempDatabase.CodePage;

                try
                {
                    _connection.TempDatabase.CodePage = value;

                    // Force Update of code page at InstallPackage level
                    _ = _connection.TempDatabase.CodePage;

                    // Marked dirty only after the re-read succeeded, so a rejected code page
                    // leaves the flag alone.
                    _hasPendingChanges = true;
                }
                catch (FormatException)
                {
                    // Restores the previous code page, then reports both the old and the requested
                    // value.
                    _connection.TempDatabase.CodePage = oldCodePage;
                    throw new CodePageModifiedException(oldCodePage, value);
                }
            }
        }

        public bool IsMsp => _connection?.IsMsp ?? false;

        public string CreatingAppOnSave { get; set; }

        public string LastSavedByOnSave { get; set; }

        /// <summary>
        /// The temporary copy; internal helpers write through this rather than touching the
        /// original.
        /// </summary>
        internal InstallPackage WritableDatabase => _connection.TempDatabase;

        /// <summary>
        /// Expects a closed instance: _tables is appended to, not cleared, so Close must come
        /// before opening another file.
        /// </summary>
        public void OpenDatabase(string msiFilePath, ProgressCallback progressCallback = null)
        {
            try
            {
                progressCallback?.SetMessage("Opening Database...");
                _connection = new DatabaseConnection(this, msiFilePath);

                // All tables must be loaded before foreign keys are built, because keys link
                // tables to each other.
                _tables.AddRange(PrefillTablesFromTempDb(progressCallback));

                progressCallback?.SetMessage("Building Foreign Keys...");
                _foreignKeyBuilder.BuildForeignKeys(this);

                _tables.ForEach(x => x.RebuildIndexes());
            }
            catch (Exception e)
            {
                // Close is run through SafeInvoke before the original failure is wrapped in
                // DatabaseException with the path.
                new Action(Close).SafeInvoke();

                throw new DatabaseException("Failed to open database: " + msiFilePath, e);
            }
        }

        /// <summary>
        /// The table exists only in memory until it is passed to AddTable.
        /// </summary>
        public MsiDataTable CreateCustomTable()
        {
            return new MsiDataTable(this);
        }

        /// <summary>
        /// Picks MsiStreamsTable when any predefined column's type name resolves to Stream, and
        /// plain MsiDataTable otherwise.
        /// </summary>
        public MsiDataTable CreateTable(PredefinedTable predefinedTable)
        {
            if (IsStreamsDependentTable(predefinedTable))
            {
                return new MsiStreamsTable(this, predefinedTable);
            }

            return new MsiDataTable(this, predefinedTable);
        }

        public MsiDataTable CreatePredefinedTable(string tableName)
        {
            // Looks the name up in the default predefined configuration; an unknown name ends in
            // AppRuntimeException.
            PredefinedTable predefinedTable = PredefinedTableConfig.Default.GetPredefinedTable(tableName);

            if (predefinedTable == null)
            {
                throw new AppRuntimeException("Predefined table with name \"" + tableName + "\" does not exist.");
            }

            return CreateTable(predefinedTable);
        }

        /// <summary>
        /// Same choice as CreateTable, but made from the source table's column types.
        /// </summary>
        public MsiDataTable CopyTable(MsiDataTable createFromTable)
        {
            if (IsStreamsDependentTable(createFromTable))
            {
                return new MsiStreamsTable(this, createFromTable);
            }

            return new MsiDataTable(this, createFromTable);
        }

        /// <summary>
        /// Order matters: CREATE TABLE and row inserts run first, then the table joins _tables so
        /// AfterTableAdded can build keys, refresh _Tables and _Columns and add _Validation rows,
        /// and only then is TableAddedEvent published.
        /// </summary>
        public void AddTable(MsiDataTable table)
        {
            CreateTableInDatabase(table);
            _tables.Add(table);

            AfterTableAdded(table);

            var eventManager = DependencyManager.Find<ApplicationEventManager>();
            eventManager?.PublishEvent(new TableAddedEvent(table));
        }

        /// <summary>
        /// Removed from the list before the drop so that AfterTableDeleted rebuilds foreign keys
        /// without it; its _Validation rows are deleted there as well.
        /// </summary>
        public void DeleteTable(MsiDataTable table)
        {
            _tables.Remove(table);
            DropTable(table);

            AfterTableDeleted(table);
        }

        public MsiDataTable FindTable(string tableName)
        {
            // Empty names return null at once; other names go to the name indexer of _tables.
            return !tableName.IsNotEmpty() ? null : _tables[tableName];
        }

        public void ImportTable(string idtFileName, string tableName)
        {
            // The IDT import goes into the temporary copy; only the named table is reloaded
            // afterwards, so tableName must be the table the file defines.
            _connection.TempDatabase.Import(idtFileName);
            RefreshTableByName(tableName);
            DatabaseModified();
            AfterTableAdded(FindTable(tableName));
        }

        public void ExportTable(string tableName, string exportFilePath)
        {
            // Reads from the temporary copy and does not mark the database modified.
            _connection.TempDatabase.Export(tableName, exportFilePath);
        }

        public void RefreshSourcePathCache()
        {
            // Recomputes the directory data that the source-path methods below read from
            // TempDatabase.Directories.
            _connection.TempDatabase.UpdateDirectories();
        }

        /// <summary>
        /// With absolutePath each relative path is joined to the original database's
        /// SourceDirectory and normalised: "C:\pkg" with "..\bin" gives "C:\bin".
        /// </summary>
        public List<string> GetAllSourcePaths(bool absolutePath = false)
        {
            return
                _connection.TempDatabase.Directories.Select(
                    dir =>
                        absolutePath ? Path.GetFullPath(Path.Combine(_connection.OriginalDatabase.SourceDirectory, dir.Value.SourcePath)) : dir.Value.SourcePath).ToList();
        }

        public string GetDirectorySourcePath(string directoryKey, bool absolutePath = false)
        {
            // Looked up in the directory map by Directory key; unlike GetAllSourcePaths the
            // absolute form is not passed through GetFullPath, so ".." segments stay in the
            // result.
            string sourcePath = _connection.TempDatabase.Directories[directoryKey].SourcePath;

            if (absolutePath)
            {
                return System.IO.Path.Combine(_connection.OriginalDatabase.SourceDirectory, sourcePath);
            }
            else
            {
                return sourcePath;
            }
        }

        public string GetSourcePath(string fileKey, bool absolutePath = false)
        {
            // Same as GetDirectorySourcePath, but keyed by File table key through
            // TempDatabase.Files.
            string sourcePath = _connection.TempDatabase.Files[fileKey].SourcePath;

            if (absolutePath)
            {
                return System.IO.Path.Combine(_connection.OriginalDatabase.SourceDirectory, sourcePath);
            }
            else
            {
                return sourcePath;
            }
        }

        public void CreateNewTransform(string filePath)
        {
            // Pending edits or an attached transform are rolled back first, so the new transform
            // starts from the unmodified MSI.
            if (_hasPendingChanges || _mstFile != null)
            {
                Rollback();
            }

            try
            {
                // Only records the target; the MST content is written later by Save through
                // SaveTransform.
                _mstFile = new MstFile(filePath);
            }
            catch (Exception e)
            {
                throw new DatabaseException("Failed to create a new transform.", e);
            }
        }

        public void ApplyTransform(string mstFilePath)
        {
            // Rolls back first so the transform is applied to the original content, never on top
            // of earlier edits.
            if (_hasPendingChanges || _mstFile != null)
            {
                Rollback();
            }

            try
            {
                // Passed as the transform error conditions, which Windows Installer uses as the
                // list of errors to suppress while applying.
                TransformErrors errorConditions = TransformErrors.AddExistingRow |
                                                  TransformErrors.DelMissingRow |
                                                  TransformErrors.AddExistingTable |
                                                  TransformErrors.DelMissingTable |
                                                  TransformErrors.UpdateMissingRow |
                                                  TransformErrors.ChangeCodePage;

                _connection.TempDatabase.ApplyTransform(mstFilePath, errorConditions);

                // The second argument false opens the transform's summary stream for reading only;
                // selected fields are then copied into the temporary database.
                using (SummaryInfo transformSummaryInfo = new SummaryInfo(mstFilePath, false))
                {
                    _connection.TempDatabase.SummaryInfo.Author = transformSummaryInfo.Author;
                    _connection.TempDatabase.SummaryInfo.CodePage = transformSummaryInfo.CodePage;
                    _connection.TempDatabase.SummaryInfo.Comments = transformSummaryInfo.Comments;

                    // Some MSTs have invalid datetime format e.g. 20182808
                    try
                    {
                        _connection.TempDatabase.SummaryInfo.CreateTime = transformSummaryInfo.CreateTime;
                    }
                    catch
                    {
                        // Falls back to the current time so that the rest of the summary copy can
                        // go on.
                        _connection.TempDatabase.SummaryInfo.CreateTime = DateTime.Now;
                    }

                    _connection.TempDatabase.SummaryInfo.CreatingApp = transformSummaryInfo.CreatingApp;
                    _connection.TempDatabase.SummaryInfo.Keywords = transformSummaryInfo.Keywords;
                    _connection.TempDatabase.SummaryInfo.LastSavedBy = transformSummaryInfo.LastSavedBy;
                    _connection.TempDatabase.SummaryInfo.Subject = transformSummaryInfo.Subject;
                    _connection.TempDatabase.SummaryInfo.Title = transformSummaryInfo.Title;
                    // Reloads every table from the transformed copy; _mstFile is set only after
                    // this, so a failure leaves no transform attached.
                    Refresh(true);

                    _mstFile = new MstFile(mstFilePath);
                }
            }
            catch (Exception e)
            {
                // Rollback restores the original content and clears _mstFile before the error is
                // reported.
                Rollback();

                // UnrecoverableDatabaseException comes from Refresh, and is reported as the
                // transform not fitting this MSI.
                if (e is UnrecoverableDatabaseException)
                {
                    throw new DatabaseException("This transform is not compatible with the current MSI.", e);
                }

                throw new DatabaseException("Failed to apply transform.", e);
            }
        }

        public void RemoveTransform()
        {
            // Without a transform there is nothing to remove; with one, Rollback also discards
            // every pending edit.
            if (_mstFile == null)
            {
                return;
            }

            Rollback();
        }

        public void Save()
        {
            // Does nothing when nothing is open or nothing changed; in transform mode the MST is
            // rewritten at its current path.
            if (_connection != null && _hasPendingChanges)
            {
                if (IsTransform)
                {
                    SaveTransform(MstFilePath);
                }
                else
                {
                    SaveMsi();
                }

                _hasPendingChanges = false;
            }
        }

        public void SaveAs(string newFilePath)
        {
            // Unlike Save, writes even with no pending changes.
            if (_connection != null)
            {
                if (IsTransform)
                {
                    SaveTransform(newFilePath);
                }
                else
                {
                    SaveMsi(newFilePath);
                }

                _hasPendingChanges = false;
            }
        }

        public void Refresh(bool rebuildTables = true)
        {
            // Any failure, including one in RebuildTables after it cleared _tables, becomes
            // UnrecoverableDatabaseException.
            try
            {
                _connection.Refresh();

                if (rebuildTables)
                {
                    RebuildTables();
                }
            }
            catch (Exception e)
            {
                throw new UnrecoverableDatabaseException("Failed to refresh database connection.", e);
            }
        }

        public void Rollback()
        {
            try
            {
                // The transform is released first so the connection's rollback does not run while
                // it is still attached.
                _mstFile?.Dispose();
                _mstFile = null;

                // The connection restores the temporary copy; the tables are then reloaded from it
                // and the flag cleared.
                _connection.Rollback();

                RebuildTables();
                _hasPendingChanges = false;
            }
            catch (Exception e)
            {
                throw new UnrecoverableDatabaseException("Failed to rollback database to original state.", e);
            }
        }

        /// <summary>
        /// Needs an open connection, since _connection is dereferenced before anything else is
        /// reset.
        /// </summary>
        public void Close()
        {
            _connection.Close();
            _connection = null;

            _mstFile?.Dispose();
            _mstFile = null;

            // Foreign keys are dropped before _tables is cleared, while the table objects are
            // still listed.
            _foreignKeyBuilder.DropForeignKeys(this);
            _tables.Clear();
            _hasPendingChanges = false;
        }

        public void SuspendConnection()
        {
            // Pairs with ResumeConnection, which calls ReConnect.
            _connection.TemporalClose(true);
        }

        public void ResumeConnection()
        {
            _connection.ReConnect();
        }

        /// <summary>
        /// Each module is merged by the COM merge service straight into the temporary MSI file,
        /// with the connection closed meanwhile; merge errors go to the per-module
        /// ErrorHandlingCallback, and COM failures are gathered and passed once to
        /// msmLanguageErrorHandlingCallback at the end.
        /// </summary>
        public void ApplyMergeModules(Action<IEnumerable<string>> msmLanguageErrorHandlingCallback, params ApplyMsmProperties[] properties)
        {
            var msmLanguageErrors = new List<string>();
            foreach (ApplyMsmProperties msmProperties in properties)
            {
                // It's important to obtain max seq number before msm is applied
                int maxMediaSequence =
                    MsiDatabaseManager.GetDatabase().FindTable("File")?.Rows.Select(x => x["Sequence"].Value.ToInt()).DefaultIfEmpty().Max(x => x) ?? 0;

                IMsmMerge2 merge2 = ComLibrarySupport.LoadMergeService();
                // Defaults to Apply, so a merge without errors, or one that throws a COMException,
                // is still committed.
                MsmErrorHandlingAction mergeErrorHandlingAction = MsmErrorHandlingAction.Apply;

                // The file must be closed here so the merge service can open TempMsiFilePath
                // itself.
                _connection.TemporalClose(false);

                try
                {
                    merge2.OpenDatabase(_connection.TempMsiFilePath);
                    msmProperties.ProgressCallback?.Invoke("Applying merge module: " + msmProperties.MsmPath);

                    try
                    {
                        merge2.OpenModule(msmProperties.MsmPath, msmProperties.Language);
                        merge2.Merge(msmProperties.Feature, msmProperties.Directory);

                        IEnumerable<MsmMergeError> errors = ConsolidateMergeErrors(merge2.Errors);

                        // The callback decides whether to keep the merge; no callback, or a null
                        // result, means Apply.
                        if (errors.Count() > 0)
                        {
                            mergeErrorHandlingAction = msmProperties.ErrorHandlingCallback?.Invoke(errors) ?? MsmErrorHandlingAction.Apply;
                        }
                    }
                    catch (COMException msmLanguageEx)
                    {
                        // Recorded as module file name plus message, e.g. "Foo.msm " followed by
                        // the COM message.
                        msmLanguageErrors.Add(Path.GetFileName(msmProperties.MsmPath) + " " + msmLanguageEx.Message);
                    }
                }
                finally
                {
                    // Runs even on failure; CloseDatabase commits only when the action is Apply,
                    // then the connection reopens the file.
                    merge2.CloseModule();
                    merge2.CloseDatabase(mergeErrorHandlingAction == MsmErrorHandlingAction.Apply);

                    _connection.ReConnect();
                }

                if (mergeErrorHandlingAction == MsmErrorHandlingAction.Apply)
                {
                    // Merged rows were written to the file directly, so the tables are reloaded
                    // before the sequence is counted again.
                    RebuildTables();

                    // After successful merging compare max seq number and check if we need to add new media table
                    int newMaxMediaSequence =
                        MsiDatabaseManager.GetDatabase().FindTable("File")?.Rows.Select(x => x["Sequence"].Value.ToInt()).DefaultIfEmpty().Max(x => x) ?? 0;

                    // A higher maximum means the module brought files; e.g. 12 before and 20 after
                    // gives a Media row built with 20.
                    if (newMaxMediaSequence != maxMediaSequence)
                    {
                        MsiDataTable mediaTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Media");
                        // "Foo.msm" gives "Foo.cab", and "#Foo.cab" when embedded, since a leading
                        // "#" in the Media cabinet name marks a cabinet stored inside the package.
                        string cabName = Path.GetFileNameWithoutExtension(msmProperties.MsmPath) + ".cab";

                        cabName = msmProperties.BuildCABInside ? "#" + cabName : cabName;

                        MsiDataRow mediaRow = MsiDatabaseUtils.InitMediaRow(mediaTable, cabName, newMaxMediaSequence);
                        mediaTable.AddRow(mediaRow);

                        // Get merge module CAB and insert it to database
                        InstallPackage msmDatabase = new InstallPackage(msmProperties.MsmPath, DatabaseOpenMode.ReadOnly);

                        string cabTempPath = AppTempDirManager.GetTempFilePath();

                        using (MsiStream cabStream = GetMergeModuleCabFromMsm(msmDatabase))
                        {
                            using (var fileStream = File.Create(cabTempPath))
                            {
                                cabStream.CopyTo(fileStream);
                            }
                        }

                        if (msmProperties.BuildCABInside)
                        {
                            // The "#" prefix is dropped to get the _Streams name; an existing row
                            // with that name has its data replaced, otherwise a new row is added.
                            cabName = cabName.Substring(1);
                            MsiDataTable streamsTable = FindTable("_Streams");
                            MsiDataRow cabRow = streamsTable.FindRows().Where("Name", cabName).GetSingleResult();

                            // The file stream stays open while it is assigned and added, and
                            // closes when the using block ends.
                            using (FileStream fs = File.Open(cabTempPath, FileMode.Open))
                            {
                                if (cabRow == null)
                                {
                                    cabRow = streamsTable.CreateRow();
                                    cabRow["Name"].Value = cabName;
                                    cabRow["Data"].Value = fs;
                                    cabRow.Table.AddRow(cabRow);
                                }
                                else
                                {
                                    cabRow["Data"].Value = fs;
                                }
                            }
                        }
                        else
                        {
                            // Copied beside the MSI file; File.Copy without the overwrite flag
                            // throws if a file with that name already exists there.
                            File.Copy(cabTempPath, Path.Combine(Path.GetDirectoryName(_connection.MsiFilePath), cabName));
                        }

                        File.Delete(cabTempPath);
                        msmDatabase.Close();
                    }

                    // Only applied modules mark the database modified.
                    DatabaseModified();
                }
            }

            // Reported once for all modules, and only when a callback was given.
            if (msmLanguageErrors.IsNotEmpty() && msmLanguageErrorHandlingCallback != null)
            {
                msmLanguageErrorHandlingCallback.Invoke(msmLanguageErrors);
            }
        }

        public void CleanDatabase()
        {
            // ReSharper disable once NotAccessedVariable
            string originalFilePath = _connection.TempMsiFilePath;
            string tempDbFilePath = AppTempDirManager.GetTempFilePath();

            try
            {
                // Commits first so that Merge below reads the current content of the temporary
                // copy.
                _connection.TempDatabase.Commit();

                // A fresh database at a new temporary path gets the same code page and summary
                // data, then receives all tables by Merge.
                InstallPackage newDatabase = new InstallPackage(tempDbFilePath, DatabaseOpenMode.Create);
                newDatabase.CodePage = _connection.TempDatabase.CodePage;
                CopySummaryInfo(_connection.TempDatabase.SummaryInfo, newDatabase.SummaryInfo);

                newDatabase.Merge(_connection.TempDatabase);
                newDatabase.Commit();
                newDatabase.Close();

                // The connection is switched to the rebuilt file and the tables are reloaded from
                // it.
                _connection.Replace(tempDbFilePath);
                RebuildTables();

                DatabaseModified();
            }
            catch (Exception e)
            {
                // Always throws; the message is the same whether recovery succeeds or not.
                RecoverFromException("Failed to clean database.", e);
            }
        }

        public List<ICEValidationResult> Validate(IEnumerable<string> cubFilePaths, ProgressCallback callback, CancellationToken cancellationToken)
        {
            try
            {
                // The validator reads the MSI file by path, so the connection is closed for the
                // run and reopened in finally, even on cancellation or error.
                _connection.TemporalClose(false);
                return _validator.Validate(_connection.TempMsiFilePath, cubFilePaths, callback, cancellationToken);
            }
            finally
            {
                _connection.ReConnect();
            }
        }

        public void ExtractCab(string cabinetNameInMediaTable, Action<string> extractCabsCallback = null)
        {
            // CAB work is delegated to the service created with this instance in the constructor.
            _cabService.ExtractCab(cabinetNameInMediaTable, extractCabsCallback);
        }

        public void ExtractCabs(IEnumerable<string> cabinetNamesInMediaTable, Action<string> extractCabsCallback = null)
        {
            _cabService.ExtractCabs(cabinetNamesInMediaTable, extractCabsCallback);
        }

        public void ExtractFiles(IEnumerable<string> fileKeys)
        {
            _cabService.ExtractFiles(fileKeys);
        }

        public void BuildCab(CabBuildRequest cabBuildRequest, ProgressCallback callback = null)
        {
            _cabService.Build(cabBuildRequest, callback);
        }

        public void BuildCabs(IEnumerable<CabBuildRequest> cabBuildRequest, ProgressCallback callback = null)
        {
            _cabService.Build(cabBuildRequest, callback);
        }

        public bool IsPerMachineInstallation()
        {
            // True only when the Property table has an ALLUSERS row whose value is exactly "1";
            // values such as "2", a missing row or a missing table give false.
            if (FindTable("Property") is MsiDataTable propTable)
            {
                if (propTable.FindRows().Where("Property", "ALLUSERS").GetSingleResult() is MsiDataRow propRow)
                {
                    return "1".Equals(propRow["Value"].ValueAsString());
                }
            }

            return false;
        }

        /// <summary>
        /// The property's value in this database; null when it is not set.
        /// </summary>
        public string GetProperty(string propertyName)
        {
            return MsiDatabaseUtils.FindPropertyRow(FindTable("Property"), propertyName)?["Value"].ValueAsString();
        }

        public string GetFileVersion(string filePath)
        {
            return MsiDatabaseUtils.GetFileVersion(filePath);
        }

        public string GetFileLanguage(string filePath)
        {
            return MsiDatabaseUtils.GetFileLanguage(filePath);
        }

        public void WithStorage(Action action)
        {
            // Adapts the action to the IStorage overload and ignores the storage argument.
            WithStorage((_) => action());
        }

        /// <summary>
        /// According to MSI Documentation, the methods used below should only be used outside a custom action.
        /// To get around this, we change the access mode to OpenStorage so we can call the method within a custom action.
        /// </summary>
        internal void WithStorage(Action<IStorage> action)
        {
            // Only the outermost call opens and releases the storage; a nested call reuses the one
            // already open.
            if (_databaseAsStorage == null)
            {
                // Attempt to get around Error 1307 regarding updating Icon
                // https://stackoverflow.com/questions/6130682/msi-installer-error-1307-invalid-file-name-c-documents-and-settings-xxxxxx-app/6132208
                NativeMethods.STGM Stgm = NativeMethods.STGM.SHARE_DENY_NONE | NativeMethods.STGM.DIRECT_SWMR;

                int hr = NativeMethods.StgOpenStorage(WritableDatabase.FilePath, IntPtr.Zero, (uint)Stgm, IntPtr.Zero, 0,
                    out _databaseAsStorage);

                // A nonzero HRESULT is raised as an exception before the action runs.
                if (hr != 0)
                {
                    Marshal.ThrowExceptionForHR(hr);
                }

                try
                {
                    action.Invoke(_databaseAsStorage);
                }
                finally
                {
                    // Released and reset in finally, so the next outer call opens the file again.
                    Marshal.ReleaseComObject(_databaseAsStorage);
                    _databaseAsStorage = null;
                }
            }
            else
            {
                action(_databaseAsStorage);
            }
        }

        internal void RefreshTableByName(params string[] tableNames)
        {
            // _Streams data needs a full connection refresh before it can be read again.
            if (tableNames.Contains("_Streams"))
            {
                _connection.Refresh();
            }

            foreach (string tableName in tableNames)
            {
                MsiDataTable table = FindTable(tableName);

                if (table != null)
                {
                    // The old copy is removed in any case; a table no longer in the database is
                    // therefore just dropped from the list.
                    _tables.Remove(table);
                }

                // Reloaded only when the name is a listed system table or appears in the temporary
                // database's table list.
                if (SystemTablesThatShouldBeShownAlways.Concat(_connection.TempDatabase.Tables.Select(x => x.Name)).ToList().Contains(tableName))
                {
                    View view = OpenView(tableName);

                    if (view != null)
                    {
                        MsiDataTable realTable = PrefillTableFromView(view);
                        _tables.Add(realTable);
                        view.Close();
                    }
                }
            }

            // Keys and indexes for every table are rebuilt, since the reloaded tables are new
            // objects.
            _foreignKeyBuilder.BuildForeignKeys(this);
            _tables.ForEach(x => x.RebuildIndexes());
        }

        internal View OpenView(string tableName)
        {
            View view = null;

            try
            {
                // Backticks quote the table name in MSI SQL; errors from opening or executing are
                // swallowed, and callers skip a null view.
                view = _connection.TempDatabase.OpenView(
                    "SELECT * FROM `" + tableName + "`"
                );

                view.Execute();
            }
            catch
            {
            }

            return view;
        }

        /// <summary>
        /// This method always throws: Recoverable when refresh and rebuild succeed, Unrecoverable
        /// when they fail.
        /// </summary>
        internal void RecoverFromException(string errorMsg, Exception e, Action onSuccessRecover = null)
        {
            try
            {
                _connection.Refresh();
                RebuildTables();

                // Runs inside the try, so if it throws, that failure also becomes
                // UnrecoverableDatabaseException.
                onSuccessRecover?.Invoke();
            }
            catch
            {
                throw new UnrecoverableDatabaseException(errorMsg, e);
            }

            throw new RecoverableDatabaseException(errorMsg, e);
        }

        /// <summary>
        /// Record fields are 1-based, so column i goes to field i + 1; a 3-column row fills fields
        /// 1 to 3.
        /// </summary>
        internal Record CreateRecord(MsiDataRow row)
        {
            int count = row.Table.Columns.Count;
            Record record = _connection.TempDatabase.CreateRecord(count);

            for (int i = 0; i < count; i++)
            {
                object value = row[i].Value;

                if (value is short)
                {
                    // Short values are widened to int before being set on the record.
                    record[i + 1] = Convert.ToInt32(value);
                }
                else if (value is Stream streamObj)
                {
                    record[i + 1] = streamObj;
                    // The stream is closed right after it is given to the record, so each row
                    // stream serves one record.
                    streamObj.Close();
                }
                else
                {
                    record[i + 1] = value;
                }
            }

            return record;
        }

        internal void CreateTableInDatabase(MsiDataTable table)
        {
            // E.g. table Foo with required primary key string Id of size 72 and int Count gives
            // "CREATE TABLE `Foo` ( `Id` CHAR(72) NOT NULL, `Count` LONG PRIMARY KEY `Id`)".
            string tableInsertQuery = "CREATE TABLE `" + table.TableName + "` (";

            List<MsiDataColumn> columns = table.Columns.ToList();

            foreach (MsiDataColumn column in columns)
            {
                tableInsertQuery = tableInsertQuery + " `" + column.ColumnName + "` " + TypeDescriptor[column.DataType];

                if (typeof(string).Equals(column.DataType))
                {
                    tableInsertQuery = tableInsertQuery + "(" + column.Size.ToString() + ")";
                }

                if (column.IsRequired)
                {
                    tableInsertQuery += " NOT NULL";
                }

                if (column.IsLocalizable)
                {
                    tableInsertQuery += " LOCALIZABLE";
                }

                // Adds a comma after every column except the last.
                if (columns.IndexOf(column) < columns.Count - 1)
                {
                    tableInsertQuery += ",";
                }
            }

            List<string> primaryKeyColumns = columns.Where(x => x.IsPrimaryKey).Select(y => y.ColumnName).ToList();

            if (primaryKeyColumns.Count > 0)
            {
                tableInsertQuery += " PRIMARY KEY";
                foreach (string primaryKeyColumn in primaryKeyColumns)
                {
                    tableInsertQuery = tableInsertQuery + " `" + primaryKeyColumn + "`";

                    if (primaryKeyColumns.IndexOf(primaryKeyColumn) < primaryKeyColumns.Count() - 1)
                    {
                        tableInsertQuery += ",";
                    }
                }
            }

            tableInsertQuery += ")";

            _connection.TempDatabase.Execute(tableInsertQuery);

            // After the table exists, every in-memory row is inserted through a view over it, and
            // each record is disposed after its insert.
            View view = _connection.TempDatabase.OpenView(
                "SELECT * FROM `" + table.TableName + "`"
            );
            view.Execute();

            foreach (MsiDataRow row in table.Rows)
            {
                var record = CreateRecord(row);
                view.Insert(record);
                record.Dispose();
            }

            view.Close();

            DatabaseModified();
        }

        internal void DropTable(MsiDataTable table)
        {
            // Only the database table is dropped; the list entry is removed by DeleteTable.
            string tableDropQuery = "DROP TABLE `" + table.TableName + "`";
            _connection.TempDatabase.Execute(tableDropQuery);

            DatabaseModified();
        }

        internal void DatabaseModified()
        {
            // Only sets the flag; nothing is written until Save or SaveAs.
            _hasPendingChanges = true;
        }

        internal string ResponseTransform(string msiPath)
        {
            ResponseTransformSession session;

            try
            {
                // A session that cannot be created ends in DatabaseException with the path and
                // reason.
                session = ResponseTransformSession.Create(msiPath);
            }
            catch (Exception e)
            {
                throw new DatabaseException("Failed to open database " + msiPath + ". Reason: " + e.Message, e);
            }

            try
            {
                session.ResponseTransform();
                OpenDatabase(msiPath);

                string msiFileName = Path.GetFileNameWithoutExtension(msiPath);
                // The MST goes beside the MSI with the same base name: "C:\pkg\App.msi" gives
                // "C:\pkg\App.mst".
                string mstSavePath = Path.Combine(Path.GetDirectoryName(msiPath), msiFileName + ".mst");

                CreateNewTransform(mstSavePath);

                ResponseTransformProperties(session);
                ResponseTransformFeatures(session);

                if (!HasPendingChanges)
                {
                    // This exception is also caught below and wrapped again in the outer
                    // DatabaseException.
                    throw new DatabaseException("No changes to database detected during Response Transform.");
                }

                Save();

                return mstSavePath;
            }
            catch (Exception e)
            {
                throw new DatabaseException("Failed to execute Response Transform for " + msiPath + ". Reason: " + e.Message, e);
            }
            finally
            {
                // Both run whatever the outcome, so this instance is left closed after the method
                // returns.
                new Action(() => session?.Close()).SafeInvoke();
                new Action(() => Close()).SafeInvoke();
            }
        }

        private void RebuildTables()
        {
            // Drops keys while the old tables are listed, then reloads every table, then builds
            // keys and indexes; a failure partway leaves _tables incomplete.
            _foreignKeyBuilder.DropForeignKeys(this);

            _tables.Clear();
            _tables.AddRange(PrefillTablesFromTempDb());

            _foreignKeyBuilder.BuildForeignKeys(this);
            _tables.ForEach(x => x.RebuildIndexes());

        }

        private void SaveMsi(string target = null)
        {
            // Kept so that the summary fields can be put back if the commit fails and recovery
            // succeeds.
            string originalLastSavedBy = SummaryInfo.LastSavedBy;
            DateTime originalLastSaveTime = SummaryInfo.LastSaveTime;

            try
            {
                _connection.Commit(target);
            }
            catch (RecoveredDatabaseCommitException)
            {
                // Rethrown as is, without running RecoverFromException.
                throw;
            }
            catch (Exception e)
            {
                RecoverFromException("Failed to save database changes.", e, () =>
                {
                    SummaryInfo.LastSavedBy = originalLastSavedBy;
                    // The save time is restored through SafeInvoke, apart from LastSavedBy.
                    new Func<DateTime>(() => SummaryInfo.LastSaveTime = originalLastSaveTime).SafeInvoke();
                });
            }
        }

        private void SaveTransform(string mstSavePath)
        {
            string originalMstPath = MstFilePath;
            string originalLastSavedBy = SummaryInfo.LastSavedBy;

            // The target directory is checked before the current transform is released.
            ValidatePath(mstSavePath);

            try
            {
                // The attached transform is released before the MST is written, which may be the
                // same path.
                _mstFile.Dispose();

                _connection.TempDatabase.Commit();

                // The MST holds the difference between the committed temporary copy and the
                // original database.
                _connection.TempDatabase.GenerateTransform(_connection.OriginalDatabase, mstSavePath);
                // Uses the same error condition flags as ApplyTransform and no validation
                // conditions.
                _connection.TempDatabase.CreateTransformSummaryInfo(_connection.OriginalDatabase, mstSavePath,
                    TransformErrors.AddExistingRow |
                    TransformErrors.DelMissingRow |
                    TransformErrors.AddExistingTable |
                    TransformErrors.DelMissingTable |
                    TransformErrors.UpdateMissingRow |
                    TransformErrors.ChangeCodePage,
                    TransformValidations.None);

                _mstFile = new MstFile(mstSavePath);
            }
            catch (InstallerException e)
            {
                // The previous transform is reattached before any installer error is reported.
                _mstFile = new MstFile(originalMstPath);

                // Error code 1619 is reported with a message about summary-only changes, and 1631
                // as a file-in-use IOException.
                if (e.ErrorCode == 1619)
                {
                    throw new AppRuntimeException("MST cannot be saved containing only Summary Information attribute changes. To save this transform make any database table update.", e);
                }

                if (e.ErrorCode == 1631)
                {
                    throw new IOException("The process cannot access the file '" + mstSavePath + "' because it is being used by another process.", e);
                }

                // Any other installer error goes through recovery, which always throws.
                RecoverFromException("Failed to save database transform changes.", e, () =>
                {
                    SummaryInfo.LastSavedBy = originalLastSavedBy;
                });
            }
            catch (Exception e)
            {
                // The previous transform is attached again before recovery.
                _mstFile = new MstFile(originalMstPath);

                RecoverFromException("Failed to save database transform changes.", e, () =>
                {
                    SummaryInfo.LastSavedBy = originalLastSavedBy;
                });

            }
        }

        private void ValidatePath(string path)
        {
            bool pathIsValid = false;

            try
            {
                // Throws IOException when the directory does not exist, such as
                // "C:\missing\a.mst", and also when GetDirectoryName throws or gives null for a
                // root like "C:\", since the finally block then sees false.
                pathIsValid = System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(path));
            }
            finally
            {
                if (!pathIsValid)
                {
                    throw new IOException("Invalid or unreachable path: " + path);
                }
            }
        }

        private List<MsiDataTable> PrefillTablesFromTempDb(ProgressCallback callback = null)
        {
            List<MsiDataTable> tables = new List<MsiDataTable>();
            // The four system tables come first, followed by every name from the database's table
            // list.
            List<string> tableNames = SystemTablesThatShouldBeShownAlways.Concat(_connection.TempDatabase.Tables.Select(x => x.Name)).ToList();

            // One progress step per name, counted before each load starts.
            callback?.AddTotal(tableNames.Count);

            foreach (string tableName in tableNames)
            {
                callback?.AddProcessed();
                callback?.SetMessage("Loading table: " + tableName);
                View view = OpenView(tableName);

                if (view != null)
                {
                    MsiDataTable msiTable = PrefillTableFromView(view);
                    tables.Add(msiTable);
                    view.Close();
                }
            }

            // _Storages is added from its predefined definition when no view could be loaded for
            // it.
            if ((from table in tables where "_Storages".Equals(table.TableName) select table).IsEmpty())
            {
                tables.Add(CreatePredefinedTable("_Storages"));
            }

            return tables;
        }

        private MsiDataTable PrefillTableFromView(View view)
        {
            // Queries here select a single table, so the first TableInfo describes it.
            TableInfo tableInfoInDb = view.Tables[0];
            MsiDataTable table = PrefillTable(tableInfoInDb);
            Record record = view.Fetch();

            // Rows are fetched until Fetch returns null, and each record is closed once copied.
            while (record != null)
            {
                MsiDataRow row = PrefillRowFromRecord(table, view.Columns, record);
                table.RowsInternal.Add(row);

                record.Close();
                record = view.Fetch();
            }

            return table;
        }

        private MsiDataTable PrefillTable(TableInfo tableInfo)
        {
            // The class depends on column types: any Stream column gives MsiStreamsTable.
            if (IsStreamsDependentTable(tableInfo))
            {
                return new MsiStreamsTable(this, tableInfo);
            }
            else
            {
                return new MsiDataTable(this, tableInfo);
            }
        }

        private bool IsStreamsDependentTable(TableInfo tableInfo)
        {
            return tableInfo.Columns.Where(x => x.Type == typeof(Stream)).Any();
        }

        private bool IsStreamsDependentTable(PredefinedTable predefinedTable)
        {
            // Column types are stored as type names and resolved with Type.GetType before
            // comparison.
            return predefinedTable.PredefinedColumns.Where(x => Type.GetType(x.Type) == typeof(Stream)).Any();
        }

        private bool IsStreamsDependentTable(MsiDataTable createFromTable)
        {
            return createFromTable.Columns.Where(x => x.DataType == typeof(Stream)).IsNotEmpty();
        }

        private void UpdateValidationTable(MsiDataTable addedTable)
        {
            // If _Validation is missing, it is created and also listed here, so it gets rows that
            // describe its own columns.
            List<MsiDataTable> targetTables = new List<MsiDataTable> { addedTable };

            MsiDataTable validationTable = FindTable("_Validation");

            if (validationTable == null)
            {
                validationTable = CreatePredefinedTable("_Validation");
                targetTables.Add(validationTable);
            }

            List<MsiDataRow> validationRows = new List<MsiDataRow>();

            foreach (MsiDataTable targetTable in targetTables.OrderBy(x => x.TableName))
            {
                // Only predefined tables get rows; a custom table whose name is not in the
                // configuration adds nothing.
                PredefinedTable predefinedTable = PredefinedTableConfig.Default.GetPredefinedTable(targetTable.TableName);

                if (predefinedTable != null)
                {
                    foreach (PredefinedColumn predefinedColumn in predefinedTable.PredefinedColumns)
                    {
                        if (targetTable.HasColumn(predefinedColumn.ColumnName))
                        {
                            // A row is added only when none exists for this Table and Column pair,
                            // so repeated calls add no duplicates.
                            MsiDataRow validationRow = validationTable.FindRows()
                                .Where("Table", predefinedTable.TableName)
                                .Where("Column", predefinedColumn.ColumnName)
                                .GetSingleResult();

                            if (validationRow == null)
                            {
                                validationRow = validationTable.CreateRow();

                                validationRow["Table"].Value = predefinedTable.TableName;
                                validationRow["Column"].Value = predefinedColumn.ColumnName;
                                // Required columns are recorded as "N" (not nullable), others as
                                // "Y".
                                validationRow["Nullable"].Value = predefinedColumn.IsRequired ? "N" : "Y";

                                validationRow["MinValue"].Value = predefinedColumn.MinValue;
                                validationRow["MaxValue"].Value = predefinedColumn.MaxValue;
                                validationRow["KeyTable"].Value = predefinedColumn.KeyTable;
                                validationRow["KeyColumn"].Value = predefinedColumn.KeyColumn;
                                validationRow["Category"].Value = predefinedColumn.Category;
                                validationRow["Set"].Value = predefinedColumn.Set;
                                validationRow["Description"].Value = predefinedColumn.Description;
                                validationRows.Add(validationRow);
                            }
                        }
                    }
                }
            }

            validationTable.AddRows(validationRows);

            // A newly created _Validation table is created in the database, listed and announced
            // here, without going through AfterTableAdded.
            if (!validationTable.AddedToDatabase)
            {
                CreateTableInDatabase(validationTable);
                _tables.Add(validationTable);

                var eventManager = DependencyManager.Find<ApplicationEventManager>();
                eventManager?.PublishEvent(new TableAddedEvent(validationTable));
            }
        }

        private MsiDataRow PrefillRowFromRecord(MsiDataTable table, ColumnCollection columnsInDb, Record record)
        {
            MsiDataRow row = table.CreateRow();
            foreach (ColumnInfo columnInfo in columnsInDb)
            {
                MsiDataObject dataObject = row[columnInfo.Name];
                // Stream columns are left unset here.
                if (columnInfo.Type != typeof(Stream))
                {
                    object recordValue = record[columnInfo.Name];

                    // Null, empty strings, empty collections and DBNull are all stored as null.
                    if (recordValue == null ||
                        (recordValue is string s && string.IsNullOrEmpty(s)) ||
                        (recordValue is System.Collections.ICollection i && i.Count == 0) ||
                        recordValue is DBNull)
                    {
                        dataObject.Value = null;
                    }
                    else
                    {
                        // An int read for a short column is narrowed with Convert.ToInt16, e.g. 5
                        // becomes (short)5; values outside the short range make it throw
                        // OverflowException.
                        if(recordValue is int && columnInfo.Type == typeof(short))
                        {
                            dataObject.Value = Convert.ToInt16(recordValue);
                        }
                        else
                        {
                            dataObject.Value = recordValue;
                        }
                    }
                }
            }

            return row;
        }

        private void AfterTableAdded(MsiDataTable table)
        {
            _foreignKeyBuilder.BuildForeignKeys(this);
            table.RebuildIndexes();

            // _Tables and _Columns are reloaded so they list the new table and its columns.
            List<string> tablesToRefresh = new List<string>(2)
            {
                "_Tables",
                "_Columns"
            };

            if (table is MsiStreamsTable msiStreamsTable)
            {
                // A streams table has its temporary stream cleared and _Streams reloaded as well.
                msiStreamsTable.ClearTempStream();
                tablesToRefresh.Add("_Streams");
            }

            RefreshTableByName(tablesToRefresh.ToArray());

            // Runs last, after the system tables were reloaded.
            UpdateValidationTable(table);
        }

        private void AfterTableDeleted(MsiDataTable table)
        {
            // The table is already out of _tables, so the rebuilt keys no longer point at it.
            _foreignKeyBuilder.BuildForeignKeys(this);
            _tables.ForEach(x => x.RebuildIndexes());

            List<string> tablesToRefresh = new List<string>(2)
            {
                "_Tables",
                "_Columns"
            };


            if (table is MsiStreamsTable)
            {
                tablesToRefresh.Add("_Streams");
            }

            RefreshTableByName(tablesToRefresh.ToArray());

            MsiDataTable validationTable = FindTable("_Validation");

            if (validationTable != null)
            {
                // Deletes every _Validation row describing the dropped table, if any exist.
                ICollection<MsiDataRow> validatedRows = validationTable.FindRows().Where("Table", table.TableName).GetResultList();

                if (validatedRows.IsNotEmpty())
                {
                    validationTable.DeleteRows(validatedRows);
                }
            }
        }

        private void DeleteDatabaseOnDisk(string databasePath)
        {
            // Deletes only an existing file, so a missing path is not an error.
            if (File.Exists(databasePath))
            {
                File.Delete(databasePath);
            }
        }

        private void CopySummaryInfo(SummaryInfo source, SummaryInfo target)
        {
            target.Author = source.Author;
            target.CharacterCount = source.CharacterCount;
            target.CodePage = source.CodePage;
            target.Comments = source.Comments;
            // Each date property is copied in its own SafeInvoke call, apart from the plain
            // fields.
            new Func<DateTime>(() => target.CreateTime = source.CreateTime).SafeInvoke();
            target.CreatingApp = source.CreatingApp;
            target.Keywords = source.Keywords;
            new Func<DateTime>(() => target.LastPrintTime = source.LastPrintTime).SafeInvoke();
            target.LastSavedBy = source.LastSavedBy;
            new Func<DateTime>(() => target.LastSaveTime = source.LastSaveTime).SafeInvoke();
            target.PageCount = source.PageCount;
            target.RevisionNumber = source.RevisionNumber;
            target.Subject = source.Subject;
            target.Template = source.Template;
            target.Title = source.Title;
            target.WordCount = source.WordCount;
        }

        private MsiStream GetMergeModuleCabFromMsm(InstallPackage msmDatabase)
        {
            // Merge modules keep their cabinet in the _Streams row named MergeModule.CABinet.
            string selectMergeModuleCabQuery = "SELECT `Data` FROM `_Streams` WHERE `Name` = 'MergeModule.CABinet'";
            View View = msmDatabase.OpenView(selectMergeModuleCabQuery);
            View.Execute();
            Record record = View.Fetch();

            if (record?.GetStream(1) is Stream mergeModuleCabStream)
            {
                // The view and record are handed to MsiStream with the stream, not closed here.
                return new MsiStream(View, record, mergeModuleCabStream);
            }

            // With no row or no stream, whatever was opened is closed and null is returned.
            record?.Close();
            View?.Close();
            return null;
        }

        private IEnumerable<MsmMergeError> ConsolidateMergeErrors(IMsmErrors errors)
        {
            // A null or empty COM error collection gives an empty sequence, never null.
            if (errors != null && errors.Count > 0)
            {
                List<MsmMergeError> result = new List<MsmMergeError>();

                foreach (object error in errors)
                {
                    result.Add(new MsmMergeError((IMsmError)error));
                }

                return result;
            }

            return Enumerable.Empty<MsmMergeError>();
        }

        private void ResponseTransformProperties(ResponseTransformSession session)
        {
            MsiDataTable propTable = FindTable("Property");

            if (propTable == null)
            {
                // A missing Property table is created and added first, so the edits below have a
                // target.
                propTable = CreatePredefinedTable("Property");
                AddTable(propTable);
            }

            try
            {
                propTable.OpenView();

                // Added and modified properties are upserted: an existing row gets the new value,
                // otherwise a row is created.
                foreach (KeyValuePair<string, string> kvp in session.AddedAndModifiedProperties)
                {
                    MsiDataRow propertyRow = propTable.FindRows().Where("Property", kvp.Key).GetSingleResult();

                    if (propertyRow != null)
                    {
                        propertyRow["Value"].Value = kvp.Value;
                    }
                    else
                    {
                        propertyRow = propTable.CreateRow();
                        propertyRow["Property"].Value = kvp.Key;
                        propertyRow["Value"].Value = kvp.Value;
                        propTable.AddRow(propertyRow);
                    }
                }

                // Deleted properties are removed only when a row with that name exists.
                foreach (KeyValuePair<string, string> kvp in session.DeletedProperties)
                {
                    MsiDataRow propertyRow = propTable.FindRows().Where("Property", kvp.Key).GetSingleResult();

                    if (propertyRow != null)
                    {
                        propTable.DeleteRow(propertyRow);
                    }
                }
            }
            finally
            {
                propTable.CloseView();
            }
        }

        private void ResponseTransformFeatures(ResponseTransformSession session)
        {
            Dictionary<string, InstallState> featureState = new Dictionary<string, InstallState>();

            try
            {
                // Any failure while reading the features, including duplicate names in
                // ToDictionary, skips feature changes entirely.
                featureState = session.Features.ToDictionary(e => e.Name, e => e.RequestState);
            }
            catch
            {
                return;
            }

            MsiDataTable featTable = FindTable("Feature");

            if (featTable != null)
            {
                // An install level of 0 is treated as 1; one level above it counts as deselected.
                int selectedDefaultLevel = session.InstallLevel == 0 ? 1 : session.InstallLevel;
                int deselectedDefaultLevel = selectedDefaultLevel + 1;

                foreach (KeyValuePair<string, InstallState> kvp in featureState)
                {
                    MsiDataRow featureRow = featTable.FindRows().Where("Feature", kvp.Key).GetSingleResult();

                    if (featureRow != null)
                    {
                        int currentFeatureLevel = featureRow["Level"].ValueAsString().ToInt();

                        // E.g. with level 3: a feature at level 2 in state Unknown moves to 4, and
                        // one at level 5 in state Local moves to 3; level 0 is never changed for
                        // Unknown.
                        if (currentFeatureLevel <= selectedDefaultLevel && currentFeatureLevel != 0 && kvp.Value == InstallState.Unknown)
                        {
                            featureRow["Level"].Value = deselectedDefaultLevel;
                        }
                        else if (currentFeatureLevel > selectedDefaultLevel && kvp.Value == InstallState.Local)
                        {
                            featureRow["Level"].Value = selectedDefaultLevel;
                        }
                    }
                }
            }
        }
    }
}
