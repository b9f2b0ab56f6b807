/*
 * Shows a title-bar warning when the open installer database contains VBScript. On each
 * ApplicationEvent, HandleWarningVisibility reads the global database and looks for the first
 * custom action whose Type carries a VBScript flag and the first file named *.vbs. From these hits
 * it builds the message text and a list of WarningAction entries. Each entry pairs a label with
 * one of the three navigate commands and the target that command receives, which is a table row or
 * a web address. The navigate handlers look up the editors through DependencyManager, switch to
 * the advanced editor and select the matching item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.UI.CustomActions;
using SelraTix.UI.FileEditor;
using SelraTix.ViewModels;

namespace SelraTix.UI.TitleBar
{
    internal class WarningIndicatorViewModel : NotifyDataErrorInfoSupport2
    {
        /// <summary>
        /// {0} appears twice, so both places get the same joined list, for example "custom
        /// actions/files".
        /// </summary>
        private const string WarningMessageText = "Please note: VBScript {0} have been detected in the package. " +
                                                  "Microsoft plans to deprecate VBScript. It is not recommended to use VBScript {0}.";

        private bool _isWarningIndicatorDisplayed;
        private string _warningMessage;

        /// <summary>
        /// One clickable entry in the warning: NavigateCommand is meant to be executed with
        /// NavigateTo, which holds the row or address that the matching handler expects.
        /// </summary>
        public class WarningAction
        {
            public string Name { get; set; }

            public object NavigateTo { get; set; }

            public ICommand NavigateCommand { get; set; }
        }

        public WarningIndicatorViewModel()
        {
            // Created once and kept; HandleWarningVisibility refills it in place with Reset, so
            // bound views keep the same collection instance.
            this.Actions = new ObservableList<WarningAction>();

            // Actions
            this.NavigateToCustomActionsCommand = new CommandDelegate<object>(this.NavigateToCustomActions);
            this.NavigateToFilesCommand = new CommandDelegate<object>(this.NavigateToFiles);
            this.NavigateToWebCommand = new CommandDelegate<object>(this.NavigateToWeb);
        }


        public bool IsWarningIndicatorDisplayed
        {
            get => this._isWarningIndicatorDisplayed;
            set => this.SetProperty(ref this._isWarningIndicatorDisplayed, value);
        }

        public string WarningMessage
        {
            get => this._warningMessage;
            set => this.SetProperty(ref this._warningMessage, value);
        }


        public ObservableList<WarningAction> Actions { get; }

        public ICommand NavigateToCustomActionsCommand { get; }

        public ICommand NavigateToFilesCommand { get; }

        public ICommand NavigateToWebCommand { get; }

        /// <summary>
        /// Anything other than an MsiDataRow is ignored. The view is switched before the model is
        /// searched, so if no model wraps the row, the editor is still shown with its previous
        /// selection. Models are matched by reference to the row.
        /// </summary>
        private void NavigateToCustomActions(object navigateTo)
        {
            if (navigateTo is MsiDataRow rowToOpen)
            {
                var customActionsEditor = DependencyManager.Find<CustomActionsEditorViewModel>();
                var mainApplication = DependencyManager.Find<MainApplicationViewModel>();

                customActionsEditor.IsViewSelected = true;
                mainApplication.ShowAdvancedEditorCommand.Execute(null);

                // Find model by row
                var modelToSelect = customActionsEditor.Models.FirstOrDefault(model => model.Row == rowToOpen);
                if (modelToSelect != null)
                {
                    customActionsEditor.SelectedModel = modelToSelect;
                }
            }
        }

        /// <summary>
        /// Every lookup runs before any view changes. If the row has no component, the component
        /// has no directory node, or the node has no item for that row, the method returns and
        /// nothing visible happens.
        /// </summary>
        private void NavigateToFiles(object navigateTo)
        {
            if (navigateTo is not MsiDataRow rowToOpen)
            {
                return;
            }

            var fileEditor = DependencyManager.Find<FileEditorViewModel>();
            var mainApplication = DependencyManager.Find<MainApplicationViewModel>();

            // Find NODE by component id
            string componentKey = rowToOpen["Component_"].ValueAsString();

            if (componentKey.IsEmpty())
            {
                return;
            }

            var node = fileEditor.DirectoryTree.GetDirNodeForComponent(componentKey);

            if (node == null)
            {
                return;
            }

            var fileToSelect = node.Items.FirstOrDefault(item => item.Row == rowToOpen);

            if (fileToSelect == null)
            {
                return;
            }

            fileEditor.IsViewSelected = true;
            mainApplication.ShowAdvancedEditorCommand.Execute(null);

            // Every ancestor is expanded so the node is visible in the tree; the folder node is
            // selected first, then the file inside it.
            node.WalkTreeUpWithAction(nodeToExpand =>
            {
                nodeToExpand.IsExpanded = true;
            });

            fileEditor.SelectedItem = node;
            fileEditor.SelectedFile = fileToSelect;
        }

        private void NavigateToWeb(object navigateTo)
        {
            // The target string is handed to Process.Start, which opens it.
            Process.Start(navigateTo as string);
        }


        /// <summary>
        /// Runs on every ApplicationEvent and rescans the database each time rather than tracking
        /// changes. Without an opened database it hides the indicator and returns early.
        /// </summary>
        [EventListener(Event = typeof(ApplicationEvent))]
        private void HandleWarningVisibility()
        {
            var actions = new List<WarningAction>();

            var database = MsiDatabaseManager.GetDatabase();

            if (database == null || !database.IsOpened)
            {
                this.IsWarningIndicatorDisplayed = false;
                return;
            }

            var vbsList = new List<string>();

            // Custom Actions
            var customActionTable = database.FindTable("CustomAction");
            if (customActionTable != null && customActionTable.HasColumn("Type"))
            {
                // Only the first matching row is kept, and that is the row navigation opens. Type
                // is tested as a bit mask: each flag must be fully set, so a type that also
                // carries other bits still matches. A Type that does not parse as an int counts as
                // no match.
                var customActionWithTypeRow = customActionTable.Rows.FirstOrDefault(
                    row =>
                    {
                        if (int.TryParse(row["Type"].ValueAsString(), out int type))
                        {
                            return
                                (type & CustomActionTypes.VbScriptInBinaryTable) == CustomActionTypes.VbScriptInBinaryTable ||
                                (type & CustomActionTypes.VBScriptinFileTable) == CustomActionTypes.VBScriptinFileTable ||
                                (type & CustomActionTypes.VbScriptInCustomActionTable) == CustomActionTypes.VbScriptInCustomActionTable ||
                                (type & CustomActionTypes.VBScriptinpathofProperty) == CustomActionTypes.VBScriptinpathofProperty;
                        }

                        return false;
                    });

                if (customActionWithTypeRow != null)
                {
                    actions.Add(new WarningAction
                    {
                        Name = "Show Custom Actions",
                        NavigateCommand = this.NavigateToCustomActionsCommand,
                        NavigateTo = customActionWithTypeRow
                    });
                    vbsList.Add("custom actions");
                }
            }

            // Files
            var filesTable = database.FindTable("File");
            if (filesTable != null && filesTable.HasColumn("FileName"))
            {
                // Matching is by suffix and ignores case, so "Setup.VBS" counts; the whole
                // FileName value is tested as one string.
                var fileWithVbsExtensionRow = filesTable.Rows.FirstOrDefault(
                    row => row["FileName"].ValueAsString().EndsWith(".vbs", StringComparison.OrdinalIgnoreCase));

                if (fileWithVbsExtensionRow != null)
                {
                    actions.Add(new WarningAction
                    {
                        Name = "Show Files",
                        NavigateCommand = this.NavigateToFilesCommand,
                        NavigateTo = fileWithVbsExtensionRow
                    });
                    vbsList.Add("files");
                }
            }

            // Set visibility back
            if (vbsList.IsNotEmpty())
            {
                this.IsWarningIndicatorDisplayed = true;
                this.WarningMessage = string.Format(WarningMessageText, string.Join("/", vbsList));

                actions.Add(new WarningAction
                {
                    Name = "Read More (MSDN)",
                    NavigateCommand = this.NavigateToWebCommand,
                    NavigateTo = "https://learn.microsoft.com/en-us/windows/whats-new/deprecated-features"
                });

                this.Actions.Reset(actions);
            }
            else
            {
                this.IsWarningIndicatorDisplayed = false;
                this.WarningMessage = null;
            }
        }
    }
}
