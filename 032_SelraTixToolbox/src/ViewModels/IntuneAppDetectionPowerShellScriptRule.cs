/*
 * Validated view model for a PowerShell-script detection rule; browsing loads a .ps1 file into the
 * required script and may enable signature enforcement.
 */
#region

using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.WPF.Commons.Validation;
using Microsoft.Win32;

#endregion

namespace SelraTix.Toolbox.ViewModels;

internal partial class IntuneAppDetectionPowerShellScriptRule : ObservableValidatorExt,  IIntuneAppDetectionRule
{
    [ObservableProperty] [NotifyDataErrorInfo] [Required(ErrorMessage = "Detection script is required.")]
    private string _script;

    [ObservableProperty] private bool _enforceSignatureCheck;

    // Copy constructor
    public IntuneAppDetectionPowerShellScriptRule() {}
	public IntuneAppDetectionPowerShellScriptRule(IntuneAppDetectionPowerShellScriptRule self)
	{
		// Assigns backing fields directly, so the copy raises no change notifications and runs no
		// validation.
		_script = self._script;
		_enforceSignatureCheck = self._enforceSignatureCheck;
	}

    public string DisplayValue => "PowerShell script";

    [RelayCommand]
    private void BrowseScript()
    {
        OpenFileDialog openFileDialog = new() { Filter = "PowerShell Files (*.ps1)|*.ps1" };
        // A cancelled dialog or an empty file name leaves the current script untouched.
        if (openFileDialog.ShowDialog() != true || !openFileDialog.FileName.IsNotEmpty()) return;
        Script = File.ReadAllText(openFileDialog.FileName);
        try
        {
            // Enforcement is turned on only when a certificate loads from the file, such as a
            // signed script's signer; failures are ignored and never clear the flag.
            new X509Certificate2(openFileDialog.FileName).Dispose();
            EnforceSignatureCheck = true;
        }
        catch
        {
            // Ignore
        }
    }
}
