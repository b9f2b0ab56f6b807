using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.Snippets;
using MasterWrapper.UI.Settings;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.ScriptExplorer;

/// <summary>
/// A snippet list of the Script Explorer (built-in or the user's), filtered by the explorer's search
/// text. Snippets open in EditSnippetDialog; the user's can be added, changed and deleted, which
/// the editor picks up through SnippetsUpdatedMessage.
/// </summary>
internal abstract partial class BaseSnippetsPageViewModel : ObservableRecipient, ISearchableScriptExplorerViewModel
{
    private readonly SnippetsManager _snippetsManager;
    private readonly IDialogManager _dialogManager;
    private readonly SnippetSource _source;
    private readonly IAppDeployToolkitProjectManager _projectManager;
    private List<Snippet> _allSnippets = [];
    private string? _searchText;

    protected BaseSnippetsPageViewModel(MwAppSettings mwAppSettings, SnippetsManager snippetsManager, IDialogManager dialogManager,
        SnippetSource source, string description, IAppDeployToolkitProjectManager projectManager)
    {
        _snippetsManager = snippetsManager;
        _dialogManager = dialogManager;
        _source = source;
        _projectManager = projectManager;
        Description = description;
        Reload();

        Messenger.Register<BaseSnippetsPageViewModel, SnippetsUpdatedMessage>(this, (r, _) => r.Reload());
        Messenger.Register<BaseSnippetsPageViewModel, SettingsUpdatedMessage>(this, (r, m) =>
        {
            if (m.IsUpdated(nameof(MwAppSettings.UserSnippetsFile)))
            {
                r.Reload();
            }
        });
    }

    public string Description { get; }

    public bool IsEditable => _source == SnippetSource.User;

    public ObservableCollection<Snippet> Snippets { get; } = [];

    /// <summary>
    /// Keeps the snippets whose name, prefix or description contain the text (ignoring case).
    /// </summary>
    public void Search(string text)
    {
        _searchText = text;
        Snippets.Clear();
        foreach (var snippet in _allSnippets.Where(Matches))
        {
            Snippets.Add(snippet);
        }
    }

    [RelayCommand]
    private async Task Open(Snippet snippet)
    {
        var viewModel = CreateDialogViewModel(snippet, isReadOnly: !IsEditable);
        if (await _dialogManager.ShowDialogAsync(viewModel) == ContentDialogResult.Primary && IsEditable)
        {
            Replace(snippet, viewModel.ToSnippet());
        }
    }

    [RelayCommand(CanExecute = nameof(IsEditable))]
    private async Task Add()
    {
        var viewModel = CreateDialogViewModel(new Snippet(), isReadOnly: false);
        if (await _dialogManager.ShowDialogAsync(viewModel) == ContentDialogResult.Primary)
        {
            Replace(null, viewModel.ToSnippet());
        }
    }

    [RelayCommand(CanExecute = nameof(IsEditable))]
    private async Task Delete(Snippet snippet)
    {
        if (await _dialogManager.ShowDeleteConfirmation() == ContentDialogResult.Primary)
        {
            Replace(snippet, null);
        }
    }

    private EditSnippetDialogViewModel CreateDialogViewModel(Snippet snippet, bool isReadOnly)
    {
        var otherNames = _allSnippets.Where(other => !ReferenceEquals(other, snippet)).Select(other => other.Name!).ToList();
        return new EditSnippetDialogViewModel(snippet, otherNames, _projectManager.GetProject()?.Path, isReadOnly);
    }

    private void Replace(Snippet? oldSnippet, Snippet? newSnippet)
    {
        var snippets = _allSnippets.Where(snippet => !ReferenceEquals(snippet, oldSnippet)).ToList();
        if (newSnippet is not null)
        {
            snippets.Add(newSnippet);
        }

        _snippetsManager.SaveUserSnippets(snippets);
        Messenger.Send(new SnippetsUpdatedMessage());
    }

    private void Reload()
    {
        _allSnippets = _snippetsManager.GetSnippets(_source).OrderBy(snippet => snippet.Name, StringComparer.OrdinalIgnoreCase).ToList();
        Search(_searchText ?? string.Empty);
    }

    private bool Matches(Snippet snippet)
    {
        if (_searchText.IsEmpty())
        {
            return true;
        }

        return (snippet.Name?.Contains(_searchText!, StringComparison.OrdinalIgnoreCase) ?? false)
            || (snippet.Prefix?.Any(prefix => prefix.Contains(_searchText!, StringComparison.OrdinalIgnoreCase)) ?? false)
            || (snippet.Description?.Any(line => line.Contains(_searchText!, StringComparison.OrdinalIgnoreCase)) ?? false);
    }
}
