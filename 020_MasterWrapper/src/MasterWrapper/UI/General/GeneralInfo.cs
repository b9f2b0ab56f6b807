using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Validation;

namespace MasterWrapper.UI.General;

/// <summary>
/// The application the package installs, as the script's session variables describe it, and the
/// package description. Edited as a copy in EditGeneralInfoDialog.
/// </summary>
internal partial class GeneralInfo : ObservableValidatorExt
{
    [Required(ErrorMessage = "Application vendor is required.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string? _appVendor;

    [Required(ErrorMessage = "Application name is required.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string? _appName;

    [Required(ErrorMessage = "Application version is required.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string? _appVersion;

    [ObservableProperty]
    private string? _appArchitecture;

    [ObservableProperty]
    private string? _appLanguage;

    [ObservableProperty]
    private string? _appRevision;

    [ObservableProperty]
    private string? _appScriptAuthor;

    [ObservableProperty]
    private string? _appScriptDate;

    [ObservableProperty]
    private string? _description;

    public GeneralInfo()
    {
    }

    public GeneralInfo(GeneralInfo self)
    {
        _appVendor = self._appVendor;
        _appName = self._appName;
        _appVersion = self._appVersion;
        _appArchitecture = self._appArchitecture;
        _appLanguage = self._appLanguage;
        _appRevision = self._appRevision;
        _appScriptAuthor = self._appScriptAuthor;
        _appScriptDate = self._appScriptDate;
        _description = self._description;
    }

    public GeneralInfo Clone() => new(this);

    /// <summary>
    /// Copies the edited values back from the dialog's copy.
    /// </summary>
    public void CopyFrom(GeneralInfo other)
    {
        AppVendor = other.AppVendor;
        AppName = other.AppName;
        AppVersion = other.AppVersion;
        AppArchitecture = other.AppArchitecture;
        AppLanguage = other.AppLanguage;
        AppRevision = other.AppRevision;
        AppScriptAuthor = other.AppScriptAuthor;
        AppScriptDate = other.AppScriptDate;
        Description = other.Description;
    }

    [RelayCommand]
    private void Save()
    {
        Validate();
    }
}
