using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Validation;
using MasterWrapper.Snippets;

namespace MasterWrapper.UI.ScriptExplorer;

/// <summary>
/// One snippet in the edit dialog: name, prefixes (comma-separated), description and the PowerShell
/// body, edited in the script editor with the open project as its workspace. Built-in snippets are
/// shown read-only.
/// </summary>
internal partial class EditSnippetDialogViewModel : ObservableValidatorExt
{
    private readonly IReadOnlyCollection<string> _otherNames;

    [ObservableProperty]
    [Required(ErrorMessage = "Name is required.")]
    [CustomValidation(typeof(EditSnippetDialogViewModel), nameof(ValidateUniqueName))]
    [NotifyDataErrorInfo]
    private string? _name;

    [ObservableProperty]
    [Required(ErrorMessage = "Prefix is required.")]
    [NotifyDataErrorInfo]
    private string? _prefix;

    [ObservableProperty]
    private string? _description;

    [ObservableProperty]
    private string? _body;

    public EditSnippetDialogViewModel(Snippet snippet, IReadOnlyCollection<string> otherNames, string? workspace, bool isReadOnly)
    {
        _otherNames = otherNames;
        _name = snippet.Name;
        _prefix = snippet.Prefix is null ? null : string.Join(", ", snippet.Prefix);
        _description = snippet.Description is null ? null : string.Join(Environment.NewLine, snippet.Description);
        _body = snippet.Body is null ? null : string.Join(Environment.NewLine, snippet.Body);
        Workspace = workspace;
        IsReadOnly = isReadOnly;
        Title = isReadOnly ? "Snippet" : snippet.Name is null ? "Add snippet" : "Edit snippet";
    }

    public string? Workspace { get; }

    public bool IsReadOnly { get; }

    public string Title { get; }

    /// <summary>
    /// Names are unique among the user's snippets, ignoring case.
    /// </summary>
    public static ValidationResult? ValidateUniqueName(string? name, ValidationContext context)
    {
        var viewModel = (EditSnippetDialogViewModel)context.ObjectInstance;
        return viewModel._otherNames.Contains(name ?? string.Empty, StringComparer.OrdinalIgnoreCase)
            ? new ValidationResult("A snippet with this name already exists.")
            : ValidationResult.Success;
    }

    /// <summary>
    /// The snippet as stored: prefixes split on commas, description and body split into lines.
    /// </summary>
    public Snippet ToSnippet()
    {
        return new Snippet
        {
            Name = Name,
            Source = SnippetSource.User,
            Prefix = (Prefix ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries),
            Description = string.IsNullOrEmpty(Description) ? null : Description.Replace("\r\n", "\n").Split('\n'),
            Body = (Body ?? string.Empty).Replace("\r\n", "\n").Split('\n'),
        };
    }

    [RelayCommand]
    private void Save()
    {
        Validate();
    }
}
