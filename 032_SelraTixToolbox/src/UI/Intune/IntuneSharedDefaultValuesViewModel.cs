/*
 * Exposes one IntuneAppTemplate built from the Intune settings' default app template, so the
 * shared default values can be bound and edited in the UI.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Toolbox.Config;
using SelraTix.WinUI.Commons.Dialogs;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneSharedDefaultValuesViewModel : ObservableObject
{
    [ObservableProperty]
    public partial IntuneAppTemplate Defaults { get; set; }

    public IntuneSharedDefaultValuesViewModel(MptAppSettings mptAppSettings, IDialogManager dialogManager)
    {
        Defaults = new IntuneAppTemplate(mptAppSettings.Intune, 
            mptAppSettings.Intune.DefaultAppTemplate, 
            dialogManager);
    }
}
