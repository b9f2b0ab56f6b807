using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using MahApps.Metro.Controls.Dialogs;

using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Signature;
using SelraTix.UI.MSISigning;
using SelraTix.ViewModels;
using SelraTix.ViewModels.TableEditor;
using SelraTix.Views;
using SelraTix.Views.TableEditor;

namespace SelraTix.Commands
{
    /// <summary>
    /// The commands of the main menu and the start page: new, open (MSI, MST, MSP and recent files,
    /// through the open-file services), transforms, save, close, compare, the table list filter,
    /// validation, signing, find and the licence. The instance is also registered, so services can
    /// run a command (the transform service applies a transform through it).
    /// </summary>
    public class MenuCommands
    {
        private const string OpenFileFilter = "Windows Installer Files (*.msi;*.mst;*.msp)|*.msi;*.mst;*.msp|All files (*.*)|*.*";
        private const string MsiFileFilter = "Windows Installer Files (*.msi)|*.msi";
        private const string MstFileFilter = "Windows Installer Transforms (*.mst)|*.mst";

        private readonly MenuViewModel _viewModel;

        public MenuCommands(MenuViewModel viewModel)
        {
            _viewModel = viewModel;

            NewMsiCommand = new CommandDelegate(NewMsi);
            OpenFileCommand = new AsyncCommandDelegate(OpenFile);
            OpenRecentFileCommand = new AsyncCommandDelegate<RecentlyOpenedFileModel>(OpenRecentFile);
            ApplyTransformCommand = new AsyncCommandDelegate<string>(ApplyTransform, _ => IsWritableMsiOpened());
            NewTransformCommand = new CommandDelegate(NewTransform, IsWritableMsiOpened);
            RemoveTransformCommand = new CommandDelegate(RemoveTransform, () => MsiDatabaseManager.GetDatabase()?.IsTransform == true);
            ResponseTransformCommand = new AsyncCommandDelegate(ResponseTransform, () => !MsiDatabaseManager.IsDatabaseOpened());
            SaveFileCommand = new AsyncCommandDelegate<bool>(Save, _ => MsiDatabaseManager.GetDatabase()?.HasPendingChanges == true);
            SaveAsCommand = new AsyncCommandDelegate(SaveAs, () => MsiDatabaseManager.IsDatabaseOpened() && MsiDatabaseManager.GetDatabase()?.IsTransform == false);
            CloseFileCommand = new AsyncCommandDelegate(CloseFile, MsiDatabaseManager.IsDatabaseOpened);
            CompareCommand = new CommandDelegate(Compare, MsiDatabaseManager.IsDatabaseOpened);
            HideEmptyTablesCommand = new CommandDelegate(HideEmptyTables);
            ValidateCommand = new CommandDelegate(Validate, MsiDatabaseManager.IsDatabaseOpened);
            SignCommand = new CommandDelegate(Sign, () => MsiDatabaseManager.IsDatabaseOpened() && MsiDatabaseManager.GetDatabase()?.IsTransform == false);
            FindCommand = new CommandDelegate(Find, MsiDatabaseManager.IsDatabaseOpened);
            CleanDatabaseCommand = new CommandDelegate(CleanDatabase, IsWritableMsiOpened);
            UpgradeLicenseCommand = new CommandDelegate(App.ShowLoginWindow);
            ExitCommand = new CommandDelegate(() => Application.Current.MainWindow?.Close());

            DependencyManager.Register(this);
        }

        public ICommand NewMsiCommand { get; }

        public IAsyncCommand<object> OpenFileCommand { get; }

        public IAsyncCommand<RecentlyOpenedFileModel> OpenRecentFileCommand { get; }

        /// <summary>
        /// Applies a transform to the open package; without a path the user picks the .mst.
        /// </summary>
        public IAsyncCommand<string> ApplyTransformCommand { get; }

        public ICommand NewTransformCommand { get; }

        public ICommand RemoveTransformCommand { get; }

        public IAsyncCommand<object> ResponseTransformCommand { get; }

        /// <summary>
        /// Saves the pending changes; the argument true skips signing after the save (the signing
        /// window saves this way before it signs).
        /// </summary>
        public IAsyncCommand<bool> SaveFileCommand { get; }

        public IAsyncCommand<object> SaveAsCommand { get; }

        public IAsyncCommand<object> CloseFileCommand { get; }

        public ICommand CompareCommand { get; }

        public ICommand HideEmptyTablesCommand { get; }

        public ICommand ValidateCommand { get; }

        public ICommand SignCommand { get; }

        public ICommand FindCommand { get; }

        public ICommand CleanDatabaseCommand { get; }

        public ICommand UpgradeLicenseCommand { get; }

        public ICommand ExitCommand { get; }

        /// <summary>
        /// Asks what to do with unsaved changes: save them, drop them or cancel. False when the
        /// user cancelled (or the save failed), so the caller keeps the database open.
        /// </summary>
        public async Task<bool> SaveOrDiscardPendingChanges()
        {
            if (MsiDatabaseManager.GetDatabase()?.HasPendingChanges != true)
            {
                return true;
            }

            var result = await WindowManager.ShowMessageAsync("Unsaved changes", "Do you want to save the changes?",
                MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary,
                new MetroDialogSettings { AffirmativeButtonText = "Save", NegativeButtonText = "Don't save", FirstAuxiliaryButtonText = "Cancel" });

            switch (result)
            {
                case MessageDialogResult.Affirmative:
                    await Save(false);
                    return MsiDatabaseManager.GetDatabase()?.HasPendingChanges != true;
                case MessageDialogResult.Negative:
                    return true;
                default:
                    return false;
            }
        }

        private static bool IsWritableMsiOpened()
        {
            var database = MsiDatabaseManager.GetDatabase();
            return database != null && database.IsOpened && !database.IsMsp;
        }

        private void NewMsi()
        {
            var path = WindowManager.SaveFileDialog(".msi", MsiFileFilter);
            if (path.IsNotEmpty())
            {
                DependencyManager.Find<NewMsiService>().New(path);
            }
        }

        /// <summary>
        /// The open-file services decide by the chosen files and whether a package is open: a
        /// package alone, a package with its transform, a patch, or a transform applied to the open
        /// package.
        /// </summary>
        private async Task OpenFile()
        {
            var paths = WindowManager.OpenFileDialog(".msi", OpenFileFilter, true);
            if (paths.IsNotEmpty())
            {
                await DependencyManager.Find<OpenFileServiceDelegate>().Open(paths, true);
            }
        }

        private async Task OpenRecentFile(RecentlyOpenedFileModel recentFile)
        {
            recentFile ??= _viewModel.SelectedRecentlyOpenedFile;
            if (recentFile == null)
            {
                return;
            }

            if (!File.Exists(recentFile.Path))
            {
                await WindowManager.ShowMessageAsync("Open", recentFile.Path + " does not exist.");
                return;
            }

            await DependencyManager.Find<OpenFileServiceDelegate>().Open(new[] { recentFile.Path }, true);
        }

        private async Task ApplyTransform(string mstFilePath)
        {
            mstFilePath ??= WindowManager.OpenFileDialog(".mst", MstFileFilter);
            if (mstFilePath.IsEmpty() || !await SaveOrDiscardPendingChanges())
            {
                return;
            }

            await ActionWithProgressDialog.Create()
                .WithInitialMessage("Applying transform: " + Path.GetFileName(mstFilePath))
                .InvokeBackground(_ =>
                {
                    MsiDatabaseManager.GetDatabase().ApplyTransform(mstFilePath);
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new TransformAppliedEvent());
                    DependencyManager.Find<RecentlyOpenedFileManager>().Insert(mstFilePath);
                });
        }

        /// <summary>
        /// From now on the changes are kept in a new transform instead of the package.
        /// </summary>
        private void NewTransform()
        {
            var path = WindowManager.SaveFileDialog(".mst", MstFileFilter);
            if (path.IsEmpty())
            {
                return;
            }

            MsiDatabaseManager.GetDatabase().CreateNewTransform(path);
            DependencyManager.Find<ApplicationEventManager>().PublishEvent(new TransformCreatedEvent());
        }

        private void RemoveTransform()
        {
            MsiDatabaseManager.GetDatabase().RemoveTransform();
            DependencyManager.Find<ApplicationEventManager>().PublishEvent(new TransformRemovedEvent());
        }

        private async Task ResponseTransform()
        {
            var msiPath = WindowManager.OpenFileDialog(".msi", MsiFileFilter);
            if (msiPath.IsNotEmpty())
            {
                await DependencyManager.Find<ResponseTransformService>().ResponseTransformAsync(msiPath);
            }
        }

        private async Task Save(bool skipSigning)
        {
            var database = MsiDatabaseManager.GetDatabase();

            await ActionWithProgressDialog.Create()
                .WithInitialMessage("Saving...")
                .InvokeBackground(_ =>
                {
                    database.Save();
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DatabaseSavedEvent());
                });

            if (!skipSigning && !database.IsTransform && DependencyManager.Find<SigningSettings>()?.EnableSigning == true)
            {
                await SignSavedPackage();
            }
        }

        /// <summary>
        /// Signing after a save: with complete settings the package is signed at once; otherwise
        /// the signing window opens and signs when its settings are saved.
        /// </summary>
        private async Task SignSavedPackage()
        {
            var viewModel = new MsiSigningViewModel(validateOnOpen: true);
            if (viewModel.HasErrors)
            {
                viewModel.SignOnSaveSettings = true;
                WindowManager.CreateWindow<MSISigningWindow>(viewModel, true);
                viewModel.ShowModalWindow();
                return;
            }

            await viewModel.SignCommand.ExecuteAsync(null);
        }

        private async Task SaveAs()
        {
            var path = WindowManager.SaveFileDialog(".msi", MsiFileFilter);
            if (path.IsEmpty())
            {
                return;
            }

            await ActionWithProgressDialog.Create()
                .WithInitialMessage("Saving...")
                .InvokeBackground(_ =>
                {
                    MsiDatabaseManager.GetDatabase().SaveAs(path);
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DatabaseSavedEvent());
                    DependencyManager.Find<RecentlyOpenedFileManager>().Insert(path);
                });
        }

        private async Task CloseFile()
        {
            if (!await SaveOrDiscardPendingChanges())
            {
                return;
            }

            MsiDatabaseManager.CloseDatabase();
            DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DatabaseClosedEvent());
        }

        /// <summary>
        /// Shows the tables of the open package compared with another package, read-only.
        /// </summary>
        private void Compare()
        {
            var path = WindowManager.OpenFileDialog(".msi", MsiFileFilter);
            if (path.IsEmpty())
            {
                return;
            }

            // Built on the UI thread: its table editor holds views of the tables for the window.
            var viewModel = new CompareTableEditorViewModel(path);
            WindowManager.CreateWindow<CompareTableEditorWindow>(viewModel);
            viewModel.ShowWindow();
        }

        private void HideEmptyTables()
        {
            DependencyManager.Find<TableEditorViewModel>().HideEmptyTables(_viewModel.IsHideEmptyTablesChecked);
        }

        private void Validate()
        {
            var viewModel = new StartICEValidationViewModel();
            WindowManager.CreateWindow<StartICEValidationWindow>(viewModel, true);
            viewModel.ShowModalWindow();
        }

        private void Sign()
        {
            var viewModel = new MsiSigningViewModel();
            WindowManager.CreateWindow<MSISigningWindow>(viewModel, true);
            viewModel.ShowModalWindow();
        }

        private void Find()
        {
            DependencyManager.Find<FindAndReplaceViewModel>().ShowFind(null);
        }

        /// <summary>
        /// Removes the rows that nothing needs any more (done by the database).
        /// </summary>
        private void CleanDatabase()
        {
            MsiDatabaseManager.GetDatabase().CleanDatabase();
            DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DatabaseCleanedEvent());
        }
    }
}
