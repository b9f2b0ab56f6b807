using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using SelraTix.Commands;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Events;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.UI;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// The main window: which page it shows (the start page without a database, then the advanced
    /// editor or the table editor), its title, the files given on the command line and the
    /// question about unsaved changes when the window closes.
    /// </summary>
    public class MainApplicationViewModel : NotifyPropertyChangedSupport
    {
        private const string ProductName = "SelraTix";
        private UIPage _selectedPage = UIPage.Startup;
        private bool _closeConfirmed;

        public MainApplicationViewModel()
        {
            ShowStartPageCommand = new CommandDelegate(() => SelectedPage = UIPage.Startup, () => !MsiDatabaseManager.IsDatabaseOpened());
            ShowAdvancedEditorCommand = new CommandDelegate(() => SelectedPage = UIPage.AdvancedEditor, MsiDatabaseManager.IsDatabaseOpened);
            ShowTableEditorCommand = new CommandDelegate(() => SelectedPage = UIPage.TableEditor, MsiDatabaseManager.IsDatabaseOpened);
            // The older editors name the advanced editor the "editor".
            ShowEditorCommand = ShowAdvancedEditorCommand;

            // Run once the main window is up and the dispatcher is idle.
            Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => _ = OpenCommandLineFiles()));
        }

        public UIPage SelectedPage
        {
            get => _selectedPage;
            set => SetProperty(ref _selectedPage, value);
        }

        /// <summary>
        /// The product, the open file and its transform, and a star while changes are unsaved.
        /// </summary>
        public string Title
        {
            get
            {
                var database = MsiDatabaseManager.GetDatabase();
                if (database == null || !database.IsOpened)
                {
                    return ProductName;
                }

                var title = ProductName + " - " + Path.GetFileName(database.MsiFilePath);
                if (database.IsTransform)
                {
                    title += " + " + Path.GetFileName(database.MstFilePath);
                }

                return database.HasPendingChanges ? title + " *" : title;
            }
        }

        public ICommand ShowStartPageCommand { get; }

        public ICommand ShowAdvancedEditorCommand { get; }

        public ICommand ShowTableEditorCommand { get; }

        public ICommand ShowEditorCommand { get; }

        /// <summary>
        /// Closes the main window (given by the window); used once the unsaved changes are dealt
        /// with.
        /// </summary>
        public Action CloseWindowAction { get; set; }

        /// <summary>
        /// The window is kept open while the user decides about unsaved changes; it closes itself
        /// afterwards unless the user cancelled.
        /// </summary>
        public void OnWindowsClosingEvent(object sender, CancelEventArgs e)
        {
            if (_closeConfirmed || MsiDatabaseManager.GetDatabase()?.HasPendingChanges != true)
            {
                return;
            }

            e.Cancel = true;
            _ = ConfirmAndClose();
        }

        private async Task ConfirmAndClose()
        {
            if (await DependencyManager.Find<MenuViewModel>().MenuCommands.SaveOrDiscardPendingChanges())
            {
                _closeConfirmed = true;
                CloseWindowAction?.Invoke();
            }
        }

        /// <summary>
        /// Files passed on the command line: as "FilePathParam=a,b" (a new process of this
        /// program), with a "ResponseTransformParam" naming a package to run a response transform
        /// on, or as plain paths (a file opened with the program).
        /// </summary>
        private async Task OpenCommandLineFiles()
        {
            var args = CommandLineArgHolder.Args;
            if (args == null || args.Length == 0)
            {
                return;
            }

            var parameters = DependencyManager.Find<ProcessManager>().ArrayToParams(args);
            var filePaths = parameters[ProcessParameters.FilePathParam].ToList();
            if (filePaths.IsEmpty())
            {
                filePaths = args.Where(File.Exists).ToList();
            }

            var responseTransformPackage = parameters[ProcessParameters.ResponseTransformParam].FirstOrDefault();

            if (filePaths.IsNotEmpty() && !MsiDatabaseManager.IsDatabaseOpened())
            {
                await DependencyManager.Find<OpenFileServiceDelegate>().Open(filePaths);
            }
            else if (responseTransformPackage.IsNotEmpty())
            {
                await DependencyManager.Find<ResponseTransformService>().ResponseTransformAsync(responseTransformPackage);
            }
        }

        [EventListener(Event = typeof(DatabaseOpenedEvent), Priority = int.MinValue)]
        private void OnDatabaseOpened(DatabaseOpenedEvent appEvent)
        {
            new Action(() =>
            {
                SelectedPage = UIPage.AdvancedEditor;
                OnPropertyChanged(nameof(Title));
            }).RunOnUIThread();
            appEvent.ProgressCallback?.AddProcessed();
        }

        [EventListener(Event = typeof(DatabaseClosedEvent), Priority = int.MinValue)]
        private void OnDatabaseClosed()
        {
            new Action(() =>
            {
                SelectedPage = UIPage.Startup;
                OnPropertyChanged(nameof(Title));
            }).RunOnUIThread();
        }

        /// <summary>
        /// The title shows whether changes are pending, so it is read again after every change.
        /// </summary>
        [EventListener(Event = typeof(DatabaseSavedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(DatabaseRefreshedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TransformAppliedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TransformCreatedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TransformRemovedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(Database.Events.RowsAddedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(Database.Events.RowsDeletedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(Database.Events.RowModifiedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(Database.Events.PrimaryKeyModifiedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(Database.Events.TableAddedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TableDroppedEvent), Priority = int.MinValue)]
        private void OnDatabaseChanged()
        {
            new Action(() => OnPropertyChanged(nameof(Title))).RunOnUIThread(DispatcherPriority.Background);
        }
    }
}
