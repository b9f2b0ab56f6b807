using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using MasterWrapper.UI.Messages;

namespace MasterWrapper.UI.ScriptEditor;

/// <summary>
/// The script editor page: the whole deployment script as text. Opening the editor has every page
/// write its values into the script first; leaving it (or saving while it is shown) gives the
/// edited text back to the project, and every page reads its values from it again.
/// </summary>
internal partial class ScriptEditorViewModel : ObservableRecipient, IProjectActionProcessor
{
    private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;
    private bool _isLoading;

    [ObservableProperty]
    private string? _text;

    [ObservableProperty]
    private bool _isEditable;

    [ObservableProperty]
    private bool _isTextModified;

    public ScriptEditorViewModel(IAppDeployToolkitProjectManager appDeployToolkitProjectManager)
    {
        _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
    }

    public void Process(ProjectActionProcessorArgs args)
    {
        switch (args.Action)
        {
            case ProjectAction.Open:
                IsEditable = true;
                Load(args.Project.DeployApplicationPs1File.Text);
                break;
            case ProjectAction.Saving:
                // Runs before the pages write (Order), so they write over the edited text.
                Apply();
                break;
            case ProjectAction.Close:
                IsEditable = false;
                Load(null);
                break;
        }
    }

    public int Order(ProjectActionProcessorArgs args)
    {
        return args.Action == ProjectAction.Saving ? int.MinValue : 0;
    }

    /// <summary>
    /// Shows the script with every page's current values written into it.
    /// </summary>
    public void Refresh()
    {
        if (IsEditable)
        {
            Load(_appDeployToolkitProjectManager.SaveScript());
        }
    }

    /// <summary>
    /// Gives edited text back to the project, which has the pages read it.
    /// </summary>
    public void Apply()
    {
        if (IsEditable && IsTextModified)
        {
            IsTextModified = false;
            _appDeployToolkitProjectManager.OpenScript(Text ?? string.Empty);
        }
    }

    partial void OnTextChanged(string? value)
    {
        if (!_isLoading && IsEditable)
        {
            IsTextModified = true;
            Messenger.Send(new ProjectModifiedMessage());
        }
    }

    private void Load(string? text)
    {
        _isLoading = true;
        try
        {
            Text = text;
            IsTextModified = false;
        }
        finally
        {
            _isLoading = false;
        }
    }
}
