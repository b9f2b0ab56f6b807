/*
 * Backs a window for picking a file from the MSI directory tree, in the same way as the directory
 * picker. A separate FileEditorViewModel is built and registered while the window is active. The
 * instance found at construction is rebuilt and registered again on close. On first activation, a
 * non-empty initial file is selected by target path or by key. Confirm is enabled only while a
 * file is selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.UI.FileEditor;

namespace SelraTix.ViewModels;

public class SelectFileFromMsiViewModel : WindowViewModel
{
    private readonly string? _initialFile;
    private readonly bool _isInitialFileAFilePath;
    /// <summary>
    /// Set on first use, so the initial file is selected at most once.
    /// </summary>
    private bool _initialSelectionApplied;

    private readonly FileEditorViewModel _currentFileEditorViewModel;
    private readonly FileEditorViewModel _updatedFileEditorViewModel;

    public SelectFileFromMsiViewModel(string? initialFile = null, bool isInitialFileAFilePath = false)
    {
        _initialFile = initialFile;
        _isInitialFileAFilePath = isInitialFileAFilePath;

        _updatedFileEditorViewModel = new FileEditorViewModel(false, false)
        {
            IsViewSelected = true
        };
        _currentFileEditorViewModel = DependencyManager.Find<FileEditorViewModel>();

        ConfirmCommand = new CommandDelegate(() =>
        {
            Confirmed = true;
            CloseWindow();
        },
        () => SelectedFile != null);

        FileEditorViewModel.BuildTree();
    }

    public ICommand ConfirmCommand { get; }

    public bool Confirmed { get; private set; }

    public FileEditorViewModel FileEditorViewModel => _updatedFileEditorViewModel;

    public DirectoryTreeNode? SelectedDirectory => FileEditorViewModel.SelectedItem;

    public DirectoryTreeNodeFile? SelectedFile => FileEditorViewModel.SelectedFile;

    /// <summary>
    /// Null when SelectedFiles is null. Otherwise a new list holding only the DirectoryTreeNodeFile
    /// items is built on each read.
    /// </summary>
    public List<DirectoryTreeNodeFile>? SelectedFiles => FileEditorViewModel.SelectedFiles?.OfType<DirectoryTreeNodeFile>().ToList();

    public string Title => "Select File";

    public override void OnWindowActivated()
    {
        if (!_initialSelectionApplied && _initialFile.IsNotEmpty())
        {
            _initialSelectionApplied = true;
            if (_isInitialFileAFilePath)
            {
                FileEditorViewModel.SelectFileByTargetPath(_initialFile);
            }
            else
            {
                FileEditorViewModel.SelectFileByKey(_initialFile);
            }
        }

        DependencyManager.Register(FileEditorViewModel);
    }

    public override void OnWindowClosing()
    {
        base.OnWindowClosing();

        // Rebuilt before it is registered again, leaving the earlier instance in place once this
        // window closes.
        _currentFileEditorViewModel.BuildTree();
        DependencyManager.Register(_currentFileEditorViewModel);
    }
}
