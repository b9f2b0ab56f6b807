/*
 * Validated view model for a registry-key detection rule, whose only field is the required key.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.WPF.Commons.Validation;

namespace SelraTix.Toolbox.ViewModels;

internal partial class IntuneAppDetectionRegistryRule : ObservableValidatorExt, IIntuneAppDetectionRule
{
    [ObservableProperty] [NotifyDataErrorInfo] [Required(ErrorMessage = "Registry key is required.")]
    private string _registryKey;

    // Copy constructor
    public IntuneAppDetectionRegistryRule() {}
	public IntuneAppDetectionRegistryRule(IntuneAppDetectionRegistryRule self)
	{
		// Direct field assignment skips change notification and validation on the copy.
		_registryKey = self._registryKey;
	}

    public string DisplayValue => "Registry key";
}
