/*
 * Backs a window for picking one directory from the MSI directory tree. It builds its own
 * FileEditorViewModel and keeps the one already found in DependencyManager. It registers its own
 * while the window is active, and on close it rebuilds and re-registers the earlier one. On the
 * first activation, a non-empty initial value is selected either by target path or by key. Confirm
 * is enabled only while a directory is selected, and it sets Confirmed before closing.
 */
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.UI.FileEditor;

namespace SelraTix.ViewModels;

public class SelectDirectoryFromMsiViewModel : WindowViewModel
{
    private readonly string? _initialDirectory;
    private readonly bool _isInitialDirectoryAFilePath;
    /// <summary>
    /// Makes the initial selection happen on the first activation only, so later activations keep
    /// whatever the user picked.
    /// </summary>
    private bool _initialSelectionApplied;

    private readonly FileEditorViewModel _currentFileEditorViewModel;
    private readonly FileEditorViewModel _updatedFileEditorViewModel;

    public SelectDirectoryFromMsiViewModel(string initialDirectory, bool isInitialDirectoryAFilePath = false)
    {
        _initialDirectory = initialDirectory;
        _isInitialDirectoryAFilePath = isInitialDirectoryAFilePath;

        _updatedFileEditorViewModel = new FileEditorViewModel(false, true)
        {
            IsViewSelected = true,
        };
        _currentFileEditorViewModel = DependencyManager.Find<FileEditorViewModel>();

        ConfirmCommand = new CommandDelegate(() =>
        {
            Confirmed = true;
            CloseWindow();
        },
        () => SelectedDirectory != null);

        FileEditorViewModel.BuildTree();
    }

    public ICommand ConfirmCommand { get; }

    public bool Confirmed
    {
        get;
        private set;
    }

    public FileEditorViewModel FileEditorViewModel => _updatedFileEditorViewModel;

    public DirectoryTreeNode? SelectedDirectory
    {
        get => _updatedFileEditorViewModel.SelectedItem;
    }

    public string Title => "Select Directory";

    public override void OnWindowActivated()
    {
        if (!_initialSelectionApplied && _initialDirectory.IsNotEmpty())
        {
            _initialSelectionApplied = true;
            if (_isInitialDirectoryAFilePath)
            {
                FileEditorViewModel.SelectDirectoryByTargetPath(_initialDirectory);
            }
            else
            {
                FileEditorViewModel.SelectDirectoryByKey(_initialDirectory);
            }
        }
        // Registered on every activation, not just the first; OnWindowClosing puts the earlier
        // instance back.
        DependencyManager.Register(FileEditorViewModel);
    }

    public override void OnWindowClosing()
    {
        base.OnWindowClosing();

        _currentFileEditorViewModel.BuildTree();
        DependencyManager.Register(_currentFileEditorViewModel);
    }
}
