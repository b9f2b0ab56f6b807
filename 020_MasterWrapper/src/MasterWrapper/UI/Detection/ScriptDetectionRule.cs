using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Blueprints.Api.Models;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using MasterWrapper.UI.Blueprints;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Detection;

/// <summary>
/// A PowerShell detection script (written to SupportFiles\AppDetectionScript.ps1 on save).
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
    private bool _enforceSignatureCheck;

    [NotifyPropertyChangedFor(nameof(Description))]
    [ObservableProperty]
    private bool _is32bit;

    public ScriptDetectionRule(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    public ScriptDetectionRule(IDialogManager dialogManager, ScriptDetection rule)
    {
        _dialogManager = dialogManager;
        // The blueprint carries the script Base64-encoded; an undecodable body leaves it empty.
        _detectionScript = rule.GetDecodedScript();
        _enforceSignatureCheck = rule.IsSignatureCheckEnabled ?? false;
    }

    public ScriptDetectionRule(IDialogManager dialogManager, SelraTix.AppDeployToolkit.Detection.ScriptDetectionRule rule)
    {
        _dialogManager = dialogManager;
        _detectionScript = rule.DetectionScript;
        _enforceSignatureCheck = rule.EnforceSignatureCheck;
        _is32bit = rule.Is32bit;
    }

    public ScriptDetectionRule(ScriptDetectionRule self)
    {
        _dialogManager = self._dialogManager;
        _detectionScript = self._detectionScript;
        _enforceSignatureCheck = self._enforceSignatureCheck;
        _is32bit = self._is32bit;
    }

    public string DisplayValue => "Script";

    public string Description
    {
        get
        {
            List<string> descriptions = [$"Enforce signature check: {(EnforceSignatureCheck ? "true" : "false")}"];
            if (Is32bit)
            {
                descriptions.Add("32-bit: true");
            }

            return string.Join(" | ", descriptions);
        }
    }

    public SelraTix.AppDeployToolkit.Detection.IAppDetectionRule ToPackageInfoDetectionRule()
    {
        return new SelraTix.AppDeployToolkit.Detection.ScriptDetectionRule
        {
            DetectionScript = DetectionScript,
            EnforceSignatureCheck = EnforceSignatureCheck,
            Is32bit = Is32bit,
        };
    }

    [RelayCommand]
    private async Task Edit()
    {
        // The dialog edits a copy, so cancelling leaves this rule unchanged.
        ScriptDetectionRule clone = new(this);
        if (await _dialogManager.ShowDialogAsync(clone) == ContentDialogResult.Primary)
        {
            DetectionScript = clone.DetectionScript;
            EnforceSignatureCheck = clone.EnforceSignatureCheck;
            Is32bit = clone.Is32bit;
        }
    }

    [RelayCommand]
    private async Task LoadScript()
    {
        var result = await _dialogManager.PickFile(".ps1");
        if (result is not null)
        {
            DetectionScript = File.ReadAllText(result.Path);
        }
    }

    [RelayCommand]
    private void Save()
    {
        Validate();
    }
}
