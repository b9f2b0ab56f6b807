using System.ComponentModel.DataAnnotations;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Graph.Beta.Models;
using Microsoft.UI.Xaml.Controls;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;

namespace SelraTix.Toolbox.UI.Detection;

/// <summary>
/// Detection by a PowerShell script: the app counts as installed when the script writes to
/// standard output and exits with 0. A script rule stands alone (see DetectionRules).
/// </summary>
internal partial class ScriptDetectionRule : ObservableValidatorExt, IAppDetectionRule
{
    private readonly IDialogManager _dialogManager;

    [Required(ErrorMessage = "Detection script is required.")]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private string _detectionScript;

    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private bool _is32bit;

    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private bool _enforceSignatureCheck;

    public ScriptDetectionRule(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    public ScriptDetectionRule(IDialogManager dialogManager, SelraTix.AppDeployToolkit.Detection.ScriptDetectionRule rule)
    {
        _dialogManager = dialogManager;
        _detectionScript = rule.DetectionScript;
        _is32bit = rule.Is32bit;
        _enforceSignatureCheck = rule.EnforceSignatureCheck;
    }

    /// <summary>
    /// Edit uses this copy, so a cancelled dialog leaves the rule unchanged.
    /// </summary>
    public ScriptDetectionRule(ScriptDetectionRule self)
    {
        _dialogManager = self._dialogManager;
        _detectionScript = self._detectionScript;
        _is32bit = self._is32bit;
        _enforceSignatureCheck = self._enforceSignatureCheck;
    }

    public string DisplayValue => "PowerShell script";

    public string Description
    {
        get
        {
            var parts = new List<string>
            {
                $"Enforce signature check: {EnforceSignatureCheck}",
                $"32-bit: {Is32bit}"
            };
            return string.Join(" | ", parts);
        }
    }

    public SelraTix.AppDeployToolkit.Detection.IAppDetectionRule ToPackageInfoDetectionRule() =>
        new SelraTix.AppDeployToolkit.Detection.ScriptDetectionRule
        {
            DetectionScript = DetectionScript,
            EnforceSignatureCheck = EnforceSignatureCheck,
            Is32bit = Is32bit
        };

    /// <summary>
    /// Intune takes the script text base64-encoded.
    /// </summary>
    public Win32LobAppRule ToWin32LobAppRule() =>
        new Win32LobAppPowerShellScriptRule
        {
            RuleType = Win32LobAppRuleType.Detection,
            ScriptContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(DetectionScript ?? string.Empty)),
            EnforceSignatureCheck = EnforceSignatureCheck,
            RunAs32Bit = Is32bit
        };

    [RelayCommand]
    private async Task BrowseScript()
    {
        var file = await _dialogManager.PickFile(".ps1");
        if (file is not null && file.Path.IsNotEmpty())
        {
            DetectionScript = await File.ReadAllTextAsync(file.Path);
        }
    }

    [RelayCommand]
    private async Task Edit()
    {
        var clone = new ScriptDetectionRule(this);
        clone.Validate();
        // Only the primary button copies the edits back.
        if (await _dialogManager.ShowDialogAsync(clone) == ContentDialogResult.Primary)
        {
            DetectionScript = clone.DetectionScript;
            Is32bit = clone.Is32bit;
            EnforceSignatureCheck = clone.EnforceSignatureCheck;
        }
    }

    [RelayCommand]
    private Task Save()
    {
        // Runs validation so that errors show and keep the dialog open.
        Validate();
        return Task.CompletedTask;
    }
}
