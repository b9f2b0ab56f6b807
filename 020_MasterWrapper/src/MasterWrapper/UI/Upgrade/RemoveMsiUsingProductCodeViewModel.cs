/*
 * Edits a "remove MSI by product code" upgrade action: product name, version, GUID product code,
 * extra uninstall parameters and a continue-on-error flag, loaded from the wrapped script in the
 * constructor and written back in DoCommit. The name, version and code can be typed in or read
 * from the Property table of an .msi file that is picked through the dialog manager or dropped
 * onto the view. PostProcessEdit normalises the code and the parameters after editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using SelraTix.AppDeployToolkit;
using SelraTix.Database;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using MasterWrapper.UI.DragAndDrop;
using MasterWrapper.UI.Helpers;

namespace MasterWrapper.UI.Upgrade;

internal partial class RemoveMsiUsingProductCodeViewModel : BaseUpgradeActionViewModel<IRemoveMsiUsingProductCodeScript>, IDropTarget
{
	/// <summary>
	/// Changing the name or the version raises change notification for Name, which is built from
	/// both.
	/// </summary>
	[ObservableProperty]
	[System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Product name is required.")]
	[NotifyPropertyChangedFor(nameof(Name))]
	[NotifyDataErrorInfo]
	[property: DataCardMetadata(Name = "Product name", Description = "Application name used for identification.")]
	private string _productName;

	[ObservableProperty]
	[System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Product version is required.")]
	[NotifyPropertyChangedFor(nameof(Name))]
	[NotifyDataErrorInfo]
	[property: DataCardMetadata(Name = "Product version", Description = "Application version used for identification.")]
	private string _productVersion;

	/// <summary>
	/// Besides being required, the text must pass ValidGuid, and the GUID parse in PostProcessEdit
	/// depends on this.
	/// </summary>
	[ObservableProperty]
	[System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Product code is required.")]
	[NotifyPropertyChangedFor(nameof(Value))]
	[NotifyDataErrorInfo]
	[ValidGuid(ErrorMessage = "Product code must be a valid GUID.")]
	[property: DataCardMetadata(Name = "Product code", Description = "GUID used for uninstallation.")]
	private string _productCode;

	[ObservableProperty]
	[property: DataCardMetadata(Name = "Uninstall parameters", Description = "Adds to the default parameters specified in the PSADT configuration file.")]
	private string _uninstallParameters;

	[ObservableProperty]
	[property: DataCardMetadata(Name = "Continue on error", Description = "Continue if an error occurred while trying to start the process.")]
	private bool _continueOnError;

	/// <summary>
	/// For example, "App" and "1.2" give "App | 1.2".
	/// </summary>
	public override string Name => ProductName + " | " + ProductVersion;
	public override string Description => "Remove MSI using product code";
	public override string Value => ProductCode;

	public RemoveMsiUsingProductCodeViewModel(UpgradeViewModel upgradeActions, IDialogManager dialogManager, IRemoveMsiUsingProductCodeScript upgradeAction) : base(upgradeActions, dialogManager, upgradeAction)
	{
		// These assign backing fields directly, so loading raises no change notifications and runs
		// no validation.
		_productName = upgradeAction.ProductName;
		_productVersion = upgradeAction.ProductVersion;
		_productCode = upgradeAction.ProductCode;
		_uninstallParameters = upgradeAction.Parameters;
		_continueOnError = upgradeAction.ContinueOnError;
	}

	/// <summary>
	/// Used only by Clone and hands the source to the base copy constructor.
	/// </summary>
	private RemoveMsiUsingProductCodeViewModel(RemoveMsiUsingProductCodeViewModel self) : base(self)
	{
	}

	public override RemoveMsiUsingProductCodeViewModel Clone()
	{
		return new RemoveMsiUsingProductCodeViewModel(this);
	}

	[RelayCommand]
	private async Task LoadMsi()
	{
		// A null result means no file was chosen, and then nothing is prefilled.
		var result = await Ioc.Default.GetService<IDialogManager>().PickFile(new[] { ".msi" }).AsTask();
		if (result != null)
		{
			PrefillUpgradeInfo(result.Path);
		}
	}

	public void Drop(DragInfo dragInfo)
	{
		// Both dropping and hovering accept only a single path with an .msi extension.
		if (dragInfo.Data is IEnumerable<string> filePaths && IsFileAllowedForDrop(filePaths))
		{
			var firstPath = filePaths.FirstOrDefault();
			PrefillUpgradeInfo(firstPath);
		}
	}

	public void DragOver(DragInfo dragInfo)
	{
		if (dragInfo.Data is IEnumerable<string> filePaths && IsFileAllowedForDrop(filePaths))
		{
			dragInfo.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;
		}
	}

	/// <summary>
	/// Copies each edited value back onto the wrapped script action.
	/// </summary>
	protected override void DoCommit()
	{
		PSADTUpgradeAction.ProductName = ProductName;
		PSADTUpgradeAction.ProductVersion = ProductVersion;
		PSADTUpgradeAction.ProductCode = ProductCode;
		PSADTUpgradeAction.Parameters = UninstallParameters;
		PSADTUpgradeAction.ContinueOnError = ContinueOnError;
	}

	protected override Task PostProcessEdit()
	{
		// Rewrites the code as an uppercase GUID in braces, so "6f9619ff8b86d011b42d00c04fc964ff"
		// becomes "{6F9619FF-8B86-D011-B42D-00C04FC964FF}", and Guid.Parse throws on text that is
		// not a GUID.
		ProductCode = System.Guid.Parse(ProductCode).ToString("B").ToUpper();
		UninstallParameters = PSADTHelpers.ReplacePathVariables(UninstallParameters);
		return Task.CompletedTask;
	}

	private void PrefillUpgradeInfo(string filePath)
	{
		// The open happens outside the try, so if it throws, CloseDatabase is not called.
		MsiDatabaseManager.OpenDatabase(filePath, null);
		try
		{
			MsiDataTable propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
			// A missing table or a null lookup result sets the property to null, which then fails
			// the Required rule.
			ProductName = propertyTable?.FindRows().Where("Property", "ProductName").GetSingleResult()?["Value"].ValueAsString();
			ProductVersion = propertyTable?.FindRows().Where("Property", "ProductVersion").GetSingleResult()?["Value"].ValueAsString();
			ProductCode = propertyTable?.FindRows().Where("Property", "ProductCode").GetSingleResult()?["Value"].ValueAsString();
		}
		finally
		{
			// Closing in finally releases the database even when a lookup throws.
			MsiDatabaseManager.CloseDatabase();
		}
	}

	private bool IsFileAllowedForDrop(IEnumerable<string> filePaths)
	{
		// Count enumerates the paths, and an empty sequence passes here but then fails Any.
		if (filePaths.Count() > 1)
		{
			return false;
		}

		// The comparison ignores case, so "Setup.MSI" is accepted.
		return filePaths.Any(path => string.Equals(System.IO.Path.GetExtension(path), ".msi", System.StringComparison.OrdinalIgnoreCase));
	}
}
