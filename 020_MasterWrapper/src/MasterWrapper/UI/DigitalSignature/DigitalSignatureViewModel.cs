using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Validation;

namespace MasterWrapper.UI.DigitalSignature;

/// <summary>
/// The signing configuration edited in DataCardEditDialog: the method's own fields are shown through
/// the unwrapped SigningMethod.
/// </summary>
[DataCardMetadata(Name = "Digital signature", EditDialogWidth = 700)]
internal partial class DigitalSignatureViewModel : ObservableValidatorExt
{
    public DigitalSignatureViewModel(ISigningMethodViewModel signingMethod)
    {
        SigningMethod = signingMethod;
    }

    [Valid]
    [DataCardMetadata(Name = "Signing method", Unwrap = true)]
    public ISigningMethodViewModel SigningMethod { get; }

    public string DisplayName => SigningMethod.DisplayName;

    [RelayCommand]
    private void Save()
    {
        Validate();
        (SigningMethod as ObservableValidatorExt)?.Validate();
    }
}
