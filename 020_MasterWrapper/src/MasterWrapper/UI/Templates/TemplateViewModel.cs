using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.AppDeployToolkit;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Templates;

/// <summary>
/// One PSADT project template of the list: its name, folder and default flag (kept in the template
/// settings through Template), and the toolkit version and logos read from the folder. Standard
/// templates ship with the app and cannot be changed. Editing happens on a clone with the same Id.
/// </summary>
[DataCardMetadata(Name = "Template")]
internal partial class TemplateViewModel : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;
    private readonly MwAppSettings _settings;

    [ObservableProperty]
    [Required(ErrorMessage = "Name is required.")]
    [NotifyDataErrorInfo]
    [property: DataCardMetadata(Name = "Name", Description = "Name shown in the template list.")]
    private string? _name;

    [ObservableProperty]
    [Required(ErrorMessage = "Path is required.")]
    [CustomValidation(typeof(TemplateViewModel), nameof(ValidateTemplatePath))]
    [NotifyDataErrorInfo]
    [property: DataCardMetadata(Name = "Path", Description = "Folder of the PSADT project used as the template.", Browsable = true, BrowsableCommand = nameof(BrowseCommand))]
    private string? _path;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Default", Description = "New projects start from the default template.")]
    private bool _default;

    [ObservableProperty]
    private string? _logoPath;

    [ObservableProperty]
    private string? _logoDarkPath;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLowerPsadtVersionDetected))]
    private string? _version;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLowerPsadtVersionDetected))]
    private string? _latestVersion;

    [ObservableProperty]
    private bool _hasUnsavedChanges;

    public TemplateViewModel(TemplatesViewModel templates, IDialogManager dialogManager, MwAppSettings settings, MasterWrapper.Templates.Template template,
        string? logoPath = null, string? logoDarkPath = null, string? version = null, string? latestVersion = null, bool standard = false, bool fromCurrentProject = false)
    {
        Templates = templates;
        _dialogManager = dialogManager;
        _settings = settings;
        Template = template;
        Id = Guid.NewGuid();
        Standard = standard;
        FromCurrentProject = fromCurrentProject;
        _name = template.Name;
        _path = template.Path;
        _default = template.Default;
        _logoPath = logoPath;
        _logoDarkPath = logoDarkPath;
        _version = version;
        _latestVersion = latestVersion;
    }

    private TemplateViewModel(TemplateViewModel self)
        : this(self.Templates, self._dialogManager, self._settings, new MasterWrapper.Templates.Template(self.Template),
            self.LogoPath, self.LogoDarkPath, self.Version, self.LatestVersion, self.Standard, self.FromCurrentProject)
    {
        Id = self.Id;
        _hasUnsavedChanges = self._hasUnsavedChanges;
    }

    public TemplatesViewModel Templates { get; }

    public MasterWrapper.Templates.Template Template { get; }

    /// <summary>
    /// Identifies the template across its clones.
    /// </summary>
    public Guid Id { get; }

    public bool Standard { get; }

    /// <summary>
    /// The template is made by saving the open project into Path.
    /// </summary>
    public bool FromCurrentProject { get; set; }

    /// <summary>
    /// The template's toolkit is older than the newest one the app brings; versions that cannot be
    /// read are not compared.
    /// </summary>
    public bool IsLowerPsadtVersionDetected =>
        System.Version.TryParse(Version, out var version) && System.Version.TryParse(LatestVersion, out var latest) && version < latest;

    public TemplateViewModel Clone() => new(this);

    /// <summary>
    /// A template folder must hold a PSADT project; a template made from the open project needs only
    /// a folder to be saved into.
    /// </summary>
    public static ValidationResult? ValidateTemplatePath(string? path, ValidationContext context)
    {
        var viewModel = (TemplateViewModel)context.ObjectInstance;
        if (path.IsEmpty() || viewModel.FromCurrentProject)
        {
            return ValidationResult.Success;
        }

        var fullPath = System.IO.Path.IsPathFullyQualified(path!) ? path! : System.IO.Path.GetFullPath(path!, viewModel._settings.BaseDirectory);
        return AppDeployToolkitProject.IsValidProject(fullPath) ? ValidationResult.Success : new ValidationResult("The folder does not contain a PSADT project.");
    }

    partial void OnNameChanged(string? value) => Template.Name = value;

    partial void OnPathChanged(string? value) => Template.Path = value;

    partial void OnDefaultChanged(bool value) => Template.Default = value;

    /// <summary>
    /// Edits a copy in the dialog; confirmed values are copied back and count as unsaved changes.
    /// </summary>
    [RelayCommand]
    private async Task Edit()
    {
        var copy = Clone();
        if (await _dialogManager.ShowDialogAsync(copy) == ContentDialogResult.Primary)
        {
            Name = copy.Name;
            Path = copy.Path;
            Default = copy.Default;
            HasUnsavedChanges = true;
            Validate();
        }
    }

    [RelayCommand]
    private async Task Browse()
    {
        var folder = await _dialogManager.PickFolder("Select template folder", Path);
        if (folder is not null && folder.Path.IsNotEmpty())
        {
            Path = folder.Path;
        }
    }

    [RelayCommand]
    private void Save()
    {
        Validate();
    }
}
