/*
 * Holds the deployment command lines and requirements as two child models, each marked [Valid] and
 * exposed as an observable property. The constructor builds both children and passes the same
 * dialog manager to each.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Graph.Beta.Models;
using SelraTix.WinUI.Commons.Validation;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.WinUI.Commons.Dialogs;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneAppDeployment : ObservableValidatorExt
{
    [Valid]
    [ObservableProperty]
    public partial IntuneAppDeploymentCommandLines CommandLines { get; set; }

    [Valid]
    [ObservableProperty]
    public partial IntuneAppDeploymentRequirements Requirements { get; set; }

    public IntuneAppDeployment(IDialogManager dialogManager)
    {
        CommandLines = new IntuneAppDeploymentCommandLines(dialogManager);
        Requirements = new IntuneAppDeploymentRequirements(dialogManager);
    }
}
