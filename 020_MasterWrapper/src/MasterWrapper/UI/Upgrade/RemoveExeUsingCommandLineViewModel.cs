/*
 * View model for an upgrade action that runs an uninstall EXE with arguments, identified by
 * product name and version. Its five editable properties mirror the script's fields: the
 * constructor reads them from the script, DoCommit writes them back, and PostProcessEdit rewrites
 * path variables after an accepted edit.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.AppDeployToolkit;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using MasterWrapper.UI.Helpers;
using System.ComponentModel.DataAnnotations;



namespace MasterWrapper.UI.Upgrade;

partial class RemoveExeUsingCommandLineViewModel : BaseUpgradeActionViewModel<IRemoveExeUsingCommandLineScript>
{
    /// <summary>
    /// Required and NotifyDataErrorInfo make each set validate at once, and the Name notification
    /// keeps the list text current.
    /// </summary>
    [Required(ErrorMessage = "Product name is required.")]
    [property: DataCardMetadata(Name = "Product name", Description = "Application name used for identification.")]
    [NotifyPropertyChangedFor(nameof(Name))]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string _productName;

    [Required(ErrorMessage = "Product version is required.")]
    [property: DataCardMetadata(Name = "Product version", Description = "Application version used for identification.")]
    [NotifyPropertyChangedFor(nameof(Name))]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string _productVersion;

    [Required(ErrorMessage = "Full path to uninstall EXE is required.")]
    [property: DataCardMetadata(
        Name = "Full path to uninstall EXE",
        Description = "File path to executable used for uninstallation.",
        SanitizeInput = "\"")]
    [ValidPath(ErrorMessage = "Invalid file path syntax.")]
    [NotifyPropertyChangedFor(nameof(Value))]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string _fullPathToUninstallExe;

    [property: DataCardMetadata(Name = "Arguments", Description = "Arguments to be passed to the executable.")]
    [ObservableProperty]
    private string _arguments;

    [property: DataCardMetadata(Name = "Continue on error", Description = "Continue if an error occurred while trying to start the process.")]
    [ObservableProperty]
    private bool _continueOnError;

    public RemoveExeUsingCommandLineViewModel(
        UpgradeViewModel upgradeActions,
        IDialogManager dialogManager,
        IRemoveExeUsingCommandLineScript upgradeAction) : base(upgradeActions, dialogManager, upgradeAction)
    {
        // Backing fields are assigned instead of properties, so no PropertyChanged fires and a new
        // item does not start as unsaved.
        _productName = upgradeAction.ProductName;
        _productVersion = upgradeAction.ProductVersion;
        _fullPathToUninstallExe = upgradeAction.UninstallExePath;
        _arguments = upgradeAction.Parameters;
        _continueOnError = upgradeAction.ContinueOnError;
    }

    /// <summary>
    /// Relies on the base copy constructor to copy every property value.
    /// </summary>
    private RemoveExeUsingCommandLineViewModel(RemoveExeUsingCommandLineViewModel self) : base(self)
    {
    }

    /// <summary>
    /// With ProductName "App" and ProductVersion "2.1" this yields "App | 2.1".
    /// </summary>
    public override string Name => $"{this.ProductName} | {this.ProductVersion}";

    public override string Description => "Remove EXE using command line";

    public override string Value => this.FullPathToUninstallExe;

    public override BaseUpgradeActionViewModel Clone() => new RemoveExeUsingCommandLineViewModel(this);

    protected override void DoCommit()
    {
        // Names differ across the mapping: FullPathToUninstallExe goes to UninstallExePath and
        // Arguments goes to Parameters.
        this.PSADTUpgradeAction.ProductName = this.ProductName;
        this.PSADTUpgradeAction.ProductVersion = this.ProductVersion;
        this.PSADTUpgradeAction.UninstallExePath = this.FullPathToUninstallExe;
        this.PSADTUpgradeAction.Parameters = this.Arguments;
        this.PSADTUpgradeAction.ContinueOnError = this.ContinueOnError;
    }

    protected override Task PostProcessEdit()
    {
        // Runs after the edited values are copied back; setting the properties here raises change
        // notifications, so the item stays marked as unsaved.
        this.FullPathToUninstallExe = PSADTHelpers.ReplacePathVariables(this.FullPathToUninstallExe);
        this.Arguments = PSADTHelpers.ReplacePathVariables(this.Arguments);
        return Task.CompletedTask;
    }
}
