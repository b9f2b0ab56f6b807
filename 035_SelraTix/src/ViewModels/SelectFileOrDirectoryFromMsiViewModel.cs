/*
 * Lets the user pick a file or directory using a FileEditorViewModel of its own, built in the
 * constructor, while the previously registered editor is kept aside. On first activation, the
 * optional initial selection is applied and the dialog's editor is registered with
 * DependencyManager. On closing, the kept editor rebuilds its tree and is registered again.
 * Confirm sets Confirmed and closes the window, and is enabled only while a file or directory is
 * selected.
 */
using SelraTix.UI.FileEditor;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.UI;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class SelectFileOrDirectoryFromMsiViewModel : WindowViewModel
    {
        private readonly string _initialSelection;
        private readonly bool _isInitialSelectionAFile;
        private readonly bool _isInitialSelectionAPath;
        private readonly FileEditorViewModel _currentFileEditorViewModel;
        private readonly FileEditorViewModel _updatedFileEditorViewModel;
        /// <summary>
        /// Guards OnWindowActivated so the initial selection and registration happen on the first
        /// activation only, not on later ones.
        /// </summary>
        private bool _isInitialized;

        public SelectFileOrDirectoryFromMsiViewModel(string initialSelection = null, bool isInitialSelectionAFile = false, bool isInitialSelectionAPath = false)
        {
            _initialSelection = initialSelection;
            _isInitialSelectionAFile = isInitialSelectionAFile;
            _isInitialSelectionAPath = isInitialSelectionAPath;
            _updatedFileEditorViewModel = new FileEditorViewModel(false, false) { IsViewSelected = true };
            _currentFileEditorViewModel = DependencyManager.Find<FileEditorViewModel>();
            ConfirmCommand = new CommandDelegate(() =>
            {
                Confirmed = true;
                CloseWindow();
            }, () => SelectedFile != null || SelectedDirectory != null);
            FileEditorViewModel.BuildTree();
        }

        public ICommand ConfirmCommand { get; }

        public bool Confirmed { get; private set; }

        public FileEditorViewModel FileEditorViewModel => _updatedFileEditorViewModel;

        public DirectoryTreeNode SelectedDirectory => FileEditorViewModel.SelectedItem;

        public DirectoryTreeNodeFile SelectedFile => FileEditorViewModel.SelectedFile;

        public string Title => "Select Directory Or File";

        public override void OnWindowActivated()
        {
            if (_isInitialized)
            {
                return;
            }
            // The two flags choose among four lookups: a file or a directory, found by target path
            // or by key. With both flags false, the selection is treated as a directory key.
            if (_initialSelection.IsNotEmpty())
            {
                if (_isInitialSelectionAFile)
                {
                    if (_isInitialSelectionAPath)
                    {
                        FileEditorViewModel.SelectFileByTargetPath(_initialSelection);
                    }
                    else
                    {
                        FileEditorViewModel.SelectFileByKey(_initialSelection);
                    }
                }
                else if (_isInitialSelectionAPath)
                {
                    FileEditorViewModel.SelectDirectoryByTargetPath(_initialSelection);
                }
                else
                {
                    FileEditorViewModel.SelectDirectoryByKey(_initialSelection);
                }
            }
            DependencyManager.Register(FileEditorViewModel);
            _isInitialized = true;
        }

        public override void OnWindowClosing()
        {
            base.OnWindowClosing();
            // The main editor's tree is rebuilt and it is registered again, replacing the dialog's
            // editor in later DependencyManager lookups.
            _currentFileEditorViewModel.BuildTree();
            DependencyManager.Register(_currentFileEditorViewModel);
        }
    }
}
