using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Validation;

namespace MasterWrapper.UI.Processes;

/// <summary>
/// A process the toolkit closes before installing (AppProcessesToClose): the executable name
/// without extension and the name shown to the user. Short format writes only the name.
/// </summary>
internal partial class Process : ObservableValidatorExt
{
    private readonly ProcessesViewModel _owner;

    [Required(ErrorMessage = "Process name is required.")]
    [CustomValidation(typeof(Process), nameof(ValidateUniqueName))]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string? _name;

    [ObservableProperty]
    private string? _description;

    [ObservableProperty]
    private bool _useShortFormat;

    public Process(ProcessesViewModel owner)
    {
        _owner = owner;
    }

    /// <summary>
    /// The copy the edit dialog works on; it still checks names against the owner's list.
    /// </summary>
    public Process(Process self)
    {
        _owner = self._owner;
        _name = self._name;
        _description = self._description;
        _useShortFormat = self._useShortFormat;
        Original = self;
    }

    private Process? Original { get; }

    /// <summary>
    /// A name (ignoring case) may be listed once; the entry being edited may keep its own name.
    /// </summary>
    public static ValidationResult? ValidateUniqueName(string? name, ValidationContext context)
    {
        var process = (Process)context.ObjectInstance;
        var duplicate = process._owner.Processes.Any(p =>
            !ReferenceEquals(p, process) && !ReferenceEquals(p, process.Original)
            && string.Equals(p.Name, name, System.StringComparison.OrdinalIgnoreCase));
        return duplicate ? new ValidationResult("The process is already in the list.") : ValidationResult.Success;
    }

    partial void OnDescriptionChanged(string? value)
    {
        // A description needs the long format; clearing it goes back to the short one.
        UseShortFormat = string.IsNullOrEmpty(value);
    }

    [RelayCommand]
    private void Save()
    {
        Validate();
    }
}
