/*
 * Backs a window that lists ICE validation .cub files and runs validation on the checked ones. The
 * constructor reconciles the saved DefaultCubPaths with the files in the Validation folder beside
 * the application. It saves settings when the list was empty or had missing files, then copies the
 * result into Models. Browse adds files to Models, and Delete removes the selected entry from both
 * Models and the settings list. Validate saves Models as the new defaults and closes the window.
 * It then runs validation behind a progress dialog and hands the results to the ICE validation
 * table view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using IOPath = System.IO.Path;

using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Presentation;
using SelraTix.Database;
using SelraTix.Database.Validation;

namespace SelraTix.ViewModels
{
    public class StartICEValidationViewModel : WindowViewModel
    {
        /// <summary>
        /// The Validation folder under the application's base directory; Directory.GetFiles on it
        /// throws if the folder does not exist.
        /// </summary>
        private static readonly string DefaultCubLocation = IOPath.Combine(AppDomain.CurrentDomain.BaseDirectory, "Validation");
        private ValidationFile? _selectedValidationFile;

        public StartICEValidationViewModel()
        {
            List<ValidationFile>? defaultCubPaths = DependencyManager.Find<MpAppSettingsConfig>().DefaultCubPaths;
            // Saved entries whose file no longer exists on disk; empty when no paths are saved.
            List<ValidationFile> missingCubPaths = defaultCubPaths?.Where((ValidationFile file) => !System.IO.File.Exists(file.Path)).ToList() ?? [];

            // Maps each file name in the folder to a new, pre-checked entry.
            Dictionary<string, ValidationFile> defaultCubsLookup = System.IO.Directory.GetFiles(DefaultCubLocation).Select((string path) => new ValidationFile
            {
                IsSelected = true,
                Name = IOPath.GetFileName(path),
                Path = path
            }).ToDictionary((ValidationFile file) => file.Name, (ValidationFile file) => file);

            // A missing saved X.cub is replaced by the Validation folder's X.cub, or simply
            // dropped if there is none. The ! holds because missing entries exist only when the
            // saved list is non-null.
            foreach (ValidationFile missingCubPath in missingCubPaths)
            {
                defaultCubPaths!.Remove(missingCubPath);
                if (defaultCubsLookup.TryGetValue(missingCubPath.Name, out var defaultCub))
                {
                    defaultCubPaths.Add(defaultCub);
                }
            }
            // When no saved entries remain, every file in the Validation folder becomes the
            // default.
            if (defaultCubPaths.IsEmpty())
            {
                DependencyManager.Find<MpAppSettingsConfig>().DefaultCubPaths = [.. defaultCubsLookup.Values];
            }
            if (defaultCubPaths.IsEmpty() || missingCubPaths.IsNotEmpty())
            {
                DependencyManager.Find<MpAppSettingsConfig>().Save(saveInstalled: true);
            }
            // The spread copies the list, so adding to Models does not change the settings until
            // Validate saves them.
            Models = [.. DependencyManager.Find<MpAppSettingsConfig>().DefaultCubPaths];

            ValidateButtonCommand = new AsyncCommandDelegate(ValidateButtonPressed, CanPressValidateButton);
            BrowseButtonCommand = new CommandDelegate(BrowseButtonPressed);
            DeleteSelectedValidationFileCommand = new CommandDelegate(DeleteSelectedValidationFile, CanDeleteSelectedValidationFile);
            CancelButtonCommand = new CommandDelegate(CancelButtonPressed);
        }

        public ICommand BrowseButtonCommand { get; }

        public ICommand ValidateButtonCommand { get; }

        public ICommand DeleteSelectedValidationFileCommand { get; }

        public ICommand CancelButtonCommand { get; }

        public ObservableList<ValidationFile> Models { get; }

        public ValidationFile? SelectedValidationFile
        {
            get => _selectedValidationFile;
            set => SetProperty(ref _selectedValidationFile, value);
        }

        private void BrowseButtonPressed()
        {
            if (WindowManager.OpenFileDialog(".cub", "Cub files|*.cub", multiselect: true) is {} selectedFiles && selectedFiles.IsNotEmpty())
            {
                foreach (string selectedFile in selectedFiles)
                {
                    ValidationFile item = new()
                    {
                        IsSelected = true,
                        Name = IOPath.GetFileName(selectedFile),
                        Path = selectedFile
                    };
                    Models.Add(item);
                }
            }
        }

        private async Task ValidateButtonPressed()
        {
            // Unchecked entries are saved too; only IsSelected decides what is validated below.
            DependencyManager.Find<MpAppSettingsConfig>().DefaultCubPaths = Models.ToList();
            DependencyManager.Find<MpAppSettingsConfig>().Save(saveInstalled: true);

            CloseWindow();

            WorkerWithProgressDialog worker = new();
            worker.ShowProgressImmediately();
            worker.SetMessage("Validating....");
            ICollection<ICEValidationResult>? results = null;
            await worker.ExecuteAction(delegate (CancellationToken cancellationToken)
            {
                ProgressCallback progress = new(delegate (ProgressCallback callback)
                {
                    worker.SetMessage(callback.Message);
                    worker.SetProgress(callback.Progress);
                });
                results = MsiDatabaseManager.GetDatabase().Validate(Models.Where((ValidationFile x) => x.IsSelected)
                    .Select((ValidationFile x) => x.Path).ToList(), progress, cancellationToken);
            });

            // After the await, the results go to the table view model, and then the table editor
            // and its ICE validation view are shown in that order.
            DependencyManager.Find<ICEValidationTableViewModel>().ICEValidationResults = results;
            DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
            DependencyManager.Find<EditorViewModel>().ShowICEValidationCommand.Execute(null);
            DependencyManager.Find<TableEditorViewModel>().RefreshSelectionBindings();
        }

        /// <summary>
        /// Validation needs at least one checked file.
        /// </summary>
        private bool CanPressValidateButton() => Models.FirstOrDefault((ValidationFile x) => x.IsSelected) is not null;

        private void DeleteSelectedValidationFile()
        {
            // Removes the entry from the saved list as well, but nothing is saved here; the next
            // Save writes it.
            DependencyManager.Find<MpAppSettingsConfig>().DefaultCubPaths!.Remove(_selectedValidationFile!);
            Models.Remove(_selectedValidationFile!);
        }

        private bool CanDeleteSelectedValidationFile() => SelectedValidationFile is not null;

        private void CancelButtonPressed() => CloseWindow();
    }
}
