/*
 * View model that applies one or more merge module (.msm) files to the open MSI database.
 * StartAddNew opens the flyout, which resets the defaults: TARGETDIR, the main feature, a build
 * method chosen by whether the database is a transform, language 0 and an empty path list.
 * SelectMsm fills MsmPaths from a file dialog, and the insert command is enabled once paths,
 * directory and feature are all set. Inserting builds one ApplyMsmProperties per path and hands
 * them to the database in one call under a progress dialog. Merge conflicts are either accepted
 * silently or shown in a modal window, and collected apply errors are shown together afterwards.
 */
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Events;
using SelraTix.Support;
using SelraTix.Telemetry;
using SelraTix.ViewModels;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Presentation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SelraTix.UI.MergeModules
{

    public class MergeModuleEditorViewModel : GenericSmartUIEditorViewModel<MergeModuleEditorModel>
    {
        /// <summary>
        /// Paths accumulate across dialog selections until ClearMsmPaths empties them.
        /// </summary>
        private ICollection<String> _msmPaths;
        private string _selectedDir;
        private string _selectedFeature;
        private Int16 _language;
        private MergeModuleCABBuildMethod _selectedBuildMethod;
        private bool _suppressMergeConflict;
        /// <summary>
        /// Exactly two instances exist, compared by reference in InsertNewAsync; ToString supplies
        /// the text the UI shows.
        /// </summary>
        public sealed class MergeModuleCABBuildMethod
        {
            public static readonly MergeModuleCABBuildMethod BuildCabsInside = new("Build CAB inside msi");
            public static readonly MergeModuleCABBuildMethod BuildCabsOutside = new("Build CAB outside msi");

            private readonly string _name;

            private MergeModuleCABBuildMethod(string name)
            {
                _name = name;
            }

            /// <summary>
            /// The list is rebuilt on every read from the current database, so it follows transform
            /// state.
            /// </summary>
            public static IReadOnlyCollection<MergeModuleCABBuildMethod> All
            {
                get
                {
                    // With no database, isTransform is null and both methods are offered.
                    var isTransform = MsiDatabaseManager.GetDatabase()?.IsTransform;

                    if (isTransform == true)
                    {
                        // WISubStorage operations do not work on transforms, so the merge modules needs to
                        // manually build CABinet files outside of the MSI and embed as a stream
                        return new List<MergeModuleCABBuildMethod>() { BuildCabsOutside }.AsReadOnly();
                    }

                    return new List<MergeModuleCABBuildMethod>() { BuildCabsInside, BuildCabsOutside }.AsReadOnly();
                }
            }

            public override string ToString()
            {
                return _name;
            }
        }

        public MergeModuleEditorViewModel()
        {
            _msmPaths = new List<string>();
            SelectMsmCommand = new CommandDelegate(SelectMsm);
            InsertNewAsyncCommand = new AsyncCommandDelegate(InsertNewAsync, CanInsertNew);
            ShowModuleSignatureTableCommand = new CommandDelegate(ShowModuleSignatureTable);
        }

        public ICommand InsertNewAsyncCommand { get; private set; }

        public ICommand SelectMsmCommand { get; private set; }

        public ICommand ShowModuleSignatureTableCommand { get; private set; }

        public ICollection<String> MsmPaths
        {
            get => _msmPaths;
            set
            {
                // A non-empty selection is appended to the existing paths and deduplicated, e.g.
                // {a.msm} plus {a.msm, b.msm} gives {a.msm, b.msm}; otherwise the field takes
                // value as it is.
                if (value.IsNotEmpty())
                {
                    foreach (var item in value)
                    {
                        _msmPaths.Add(item);
                        _msmPaths = _msmPaths.Distinct().ToList();
                    }
                }
                else
                {
                    _msmPaths = value;
                }
                OnPropertyChanged();
                OnPropertyChanged("MsmPathsDisplayValue");
            }
        }

        public ICollection<String>? MsmPathsDisplayValue
        {
            // Shows bare names, e.g. "C:\m\Foo.msm" becomes "Foo".
            get => _msmPaths?.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
        }

        public String SelectedDir
        {
            get => _selectedDir;
            set => this.SetProperty(ref _selectedDir, value);
        }

        public bool SuppressMergeConflict
        {
            get => _suppressMergeConflict;
            set => this.SetProperty(ref _suppressMergeConflict, value);
        }

        public String SelectedFeature
        {
            get => _selectedFeature;
            set => this.SetProperty(ref _selectedFeature, value);
        }

        public Int16 Language
        {
            get => _language;
            set => this.SetProperty(ref _language, value);
        }

        public MergeModuleCABBuildMethod SelectedBuildMethod
        {
            get => _selectedBuildMethod;
            set => this.SetProperty(ref _selectedBuildMethod, value);
        }

        public ICollection<String> AllFeatures
        {
            // Feature keys sorted alphabetically; an empty read-only list when there is no
            // database or no Feature table.
            get => MsiDatabaseManager.GetDatabase()?.FindTable("Feature")?.Rows.Select(x => x["Feature"].ValueAsString()).OrderBy(x => x).ToList().AsReadOnly() ?? new List<string>().AsReadOnly();
        }

        public ICollection<String> AllDirectories
        {
            // Same pattern as AllFeatures, reading keys from the Directory table.
            get => MsiDatabaseManager.GetDatabase()?.FindTable("Directory")?.Rows.Select(x => x["Directory"].ValueAsString()).OrderBy(x => x).ToList().AsReadOnly() ?? new List<string>().AsReadOnly();
        }

        public IReadOnlyCollection<MergeModuleCABBuildMethod> AllBuildMethods
        {
            get => MergeModuleCABBuildMethod.All;
        }

        protected override String GetManagedTableName()
        {
            // Merged modules are recorded in the MSI ModuleSignature table, which this editor
            // reports as its managed table.
            return "ModuleSignature";
        }

        protected override String GetLoadingDisplayValue()
        {
            return "Loading Merge Module Editor";
        }

        protected override void StartAddNew()
        {
            OpenFlyout();
            // Notifies edit-mode bindings after the flyout opens so they re-read both flags.
            OnPropertyChanged("IsEditMode");
            OnPropertyChanged("IsEditModeInversed");
        }

        protected override void InsertNew()
        {
            // The insert command is wired to InsertNewAsync in the constructor, so this
            // synchronous path is blocked.
            throw new NotSupportedException("Call #InsertNewAsync(..) instead");
        }

        protected override void EditSelected()
        {
            throw new NotSupportedException("Edit mode is not supported in merge module view model");
        }

        protected override void InitNewModelForEditing()
        {
            InitializeView();
        }

        protected override void OpenFlyout()
        {
            // Defaults are reset before opening so entries from a previous use do not carry over.
            InitializeView();
            base.OpenFlyout();
        }

        protected override bool CanInsertNew()
        {
            // Language is not checked, so 0 is accepted.
            return _msmPaths.IsNotEmpty() && _selectedDir.IsNotEmpty() && _selectedFeature.IsNotEmpty();
        }

        private void SelectMsm()
        {
            // When the settings give a merge module folder, the dialog starts there; multi-select
            // is enabled in both branches.
            var msmShare = DependencyManager.Find<MpAppSettingsConfig>().MergeModulePath;
            if (msmShare.IsNotEmpty())
            {
                MsmPaths = WindowManager.OpenFileDialog(".msm", ".msm|*.msm", true, msmShare);
            }
            else
            {
                MsmPaths = WindowManager.OpenFileDialog(".msm", ".msm|*.msm", true);
            }
        }

        private void InitializeView()
        {
            SuppressMergeConflict = true;
            SelectedDir = "TARGETDIR";
            SelectedFeature = MsiDatabaseUtils.GetMainFeatureKey();
            // A transform offers only the outside build method, matching
            // MergeModuleCABBuildMethod.All.
            if (MsiDatabaseManager.GetDatabase()?.IsTransform == true)
            {
                SelectedBuildMethod = MergeModuleCABBuildMethod.BuildCabsOutside;
            }
            else
            {
                SelectedBuildMethod = MergeModuleCABBuildMethod.BuildCabsInside;
            }
            ClearMsmPaths();
            Language = 0;
            // The list notifications come last so bindings re-query the database after the
            // defaults are set.
            OnPropertyChanged("AllFeatures");
            OnPropertyChanged("AllDirectories");
            OnPropertyChanged("AllBuildMethods");
        }

        private async Task InsertNewAsync()
        {
            // Nothing happens when no paths are selected.
            if (_msmPaths.IsNotEmpty())
            {
                var worker = new WorkerWithProgressDialog();
                worker.SetMessage("Applying merge module");
                worker.ShowProgressImmediately();

                await worker.ExecuteAction(() =>
                {
                    try
                    {
                        // ApplicationEvent is suppressed for this thread during the merge; the
                        // finally block lifts it and publishes one MergeModuleAppliedEvent even if
                        // applying throws.
                        DependencyManager.Find<ApplicationEventManager>().SuppressEventForThread<SelraTix.Commons.Events.ApplicationEvent>();
                        var msmProperties = new List<ApplyMsmProperties>();
                        foreach (var msmPath in _msmPaths)
                        {
                            // Each path gets its own settings; msmPath is a fresh variable per
                            // iteration, so an error window title names the right file.
                            var properties = new ApplyMsmProperties
                            {
                                MsmPath = msmPath,
                                Feature = _selectedFeature,
                                Directory = _selectedDir,
                                Language = _language,
                                BuildCABInside = _selectedBuildMethod == MergeModuleCABBuildMethod.BuildCabsInside,
                                ProgressCallback = (String message) =>
                                {
                                    worker.SetMessage(message);
                                },
                                ErrorHandlingCallback = (IEnumerable<MsmMergeError> errorList) =>
                                {
                                    // Dispatcher.Invoke creates the window on the UI thread and
                                    // blocks the merge until an action is returned; with
                                    // SuppressMergeConflict set, Accept is returned without
                                    // asking.
                                    return System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        if (SuppressMergeConflict)
                                        {
                                            return MsmErrorHandlingAction.Accept;
                                        }
                                        else
                                        {
                                            var errorMessageViewModel = new MergeModuleErrorMessageViewModel();
                                            WindowManager.CreateWindow<MergeModuleErrorMessageWindow>(errorMessageViewModel);
                                            errorMessageViewModel.Title = "Merge Error - " + Path.GetFileName(msmPath);
                                            errorMessageViewModel.ErrorList = errorList;
                                            errorMessageViewModel.ShowModalWindow();
                                            // Returns the action set by whichever button closed
                                            // the modal window.
                                            return errorMessageViewModel.SelectedAction;
                                        }
                                    });
                                }
                            };
                            msmProperties.Add(properties);
                        }

                        // Collected error strings appear in one modal list, and only when there
                        // are any.
                        Action<IEnumerable<string>> collectErrors = (msmComErrors) =>
                        {
                            if (msmComErrors.IsNotEmpty())
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    var errorWindowVm = new MultiErrorMessageViewModel();
                                    WindowManager.CreateWindow<SelraTix.Presentation.Views.MultiErrorMessageWindow>(errorWindowVm);
                                    errorWindowVm.Title = "Merge Module apply errors";
                                    errorWindowVm.Errors = msmComErrors;
                                    errorWindowVm.ColumnHeader = "ERRORS";
                                    errorWindowVm.ShowModalWindow();
                                });
                            }
                        };

                        // All modules are passed in one call as an array, along with the error
                        // collector.
                        MsiDatabaseManager.GetDatabase().ApplyMergeModules(collectErrors, msmProperties.ToArray());
                    }
                    finally
                    {
                        DependencyManager.Find<ApplicationEventManager>().UnsuppressEventForThread<SelraTix.Commons.Events.ApplicationEvent>();
                        DependencyManager.Find<ApplicationEventManager>().PublishEvent(new MergeModuleAppliedEvent());
                        // Paths are cleared even after a failure, so CanInsertNew stays false
                        // until new files are chosen.
                        ClearMsmPaths();
                    }
                }, null);
            }
        }

        private void ClearMsmPaths()
        {
            // Clears in place and notifies both properties, because the display list is derived
            // from the paths.
            _msmPaths.Clear();
            OnPropertyChanged("MsmPaths");
            OnPropertyChanged("MsmPathsDisplayValue");
        }

        private void ShowModuleSignatureTable()
        {
            // Switches the main view to the table editor and selects ModuleSignature; does nothing
            // when that table is missing.
            var moduleSignatureTable = MsiDatabaseManager.GetDatabase().FindTable("ModuleSignature");
            if (moduleSignatureTable != null)
            {
                DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(moduleSignatureTable.TableName);
            }
        }
    }
}
