/*
 * Edits one MSI product-code detection rule in the UI, checking that the product code is a
 * required, valid GUID and the version a valid version. An instance can start empty, from a
 * toolkit MsiDetectionRule, or as a copy of another instance. It converts back to a toolkit rule
 * or to a Graph Win32LobAppProductCodeRule. The browse command fills the fields from a chosen .msi
 * file.
 */
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.AppDeployToolkit.Detection;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using Microsoft.Graph.Beta.Models;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage.Pickers;

namespace SelraTix.Toolbox.UI.Detection;

internal partial class MsiDetectionRule : ObservableValidatorExt, IAppDetectionRule
{
	/// <summary>
	/// Each pair holds a stored key and its display text; SelectedOperator holds the key, and that
	/// key is what gets exported.
	/// </summary>
	private static readonly ImmutableList<KeyValuePair<string, string>> OperatorCollection;
	private readonly IDialogManager _dialogManager;

	[ObservableProperty, NotifyDataErrorInfo, Required(ErrorMessage = "ProductCode is required."),
	 ValidGuid(ErrorMessage = "ProductCode must be a valid GUID.")]
	private string _productCode;

	[ObservableProperty, NotifyPropertyChangedFor(nameof(Description))]
	private bool _shouldCheckVersion;

	[ObservableProperty, NotifyPropertyChangedFor(nameof(Description))]
	private string _selectedOperator;

	[ObservableProperty, NotifyDataErrorInfo, NotifyPropertyChangedFor(nameof(Description)),
	 ValidVersion(ErrorMessage = "ProductVersion must be a valid version.")]
	private string _productVersion;

	static MsiDetectionRule() => OperatorCollection =
		[new("Equals", "Equals"),
			new("NotEqualTo", "Not equal to"),
			new("GreaterThanOrEqualTo", "Greater than or equal to"),
			new("GreaterThan", "Greater than"),
			new("LessThanOrEqualTo", "Less than or equal to"),
			new("LessThan", "Less than")];

	public MsiDetectionRule(
		IDialogManager dialogManager)
	{
		_dialogManager = dialogManager;
		// New rules default to the first key, "Equals", so an operator is set before the user
		// picks one.
		_selectedOperator = OperatorCollection[0].Key;
	}

	public MsiDetectionRule(
		IDialogManager dialogManager,
		SelraTix.AppDeployToolkit.Detection.MsiDetectionRule rule)
	{
		_dialogManager = dialogManager;
		_productCode = rule.ProductCode;
		_shouldCheckVersion = rule.ShouldCheckVersion;
		_selectedOperator = rule.Operator;
		_productVersion = rule.ProductVersion;
	}

	public MsiDetectionRule(MsiDetectionRule self)
	{
		// Copies backing fields directly, so building the clone raises no change notifications.
		_dialogManager = self._dialogManager;
		_productCode = self._productCode;
		_shouldCheckVersion = self._shouldCheckVersion;
		_selectedOperator = self._selectedOperator;
		_productVersion = self._productVersion;
	}

	public ImmutableList<KeyValuePair<string, string>> Operators => OperatorCollection;
	public string DisplayValue => "MSI Product Code";

	public string
		Description
	{
		get
		{
			// Example: checking on, operator "GreaterThan" and version "1.2" give "Check version:
			// True | Operator: Greater than | ProductVersion: 1.2"; with checking off only the
			// first part appears.
			var descriptionParts = new List<string> { $"Check version: {ShouldCheckVersion}" };
			if (ShouldCheckVersion)
			{
				if (!string.IsNullOrEmpty(SelectedOperator))
				{
					// An unknown key yields a default pair whose null Value adds nothing after
					// "Operator: ".
					descriptionParts.Add("Operator: " +
						OperatorCollection.Where(x => x.Key.Equals(SelectedOperator)).FirstOrDefault().Value);
				}

				if (!string.IsNullOrEmpty(ProductVersion))
				{
					descriptionParts.Add($"ProductVersion: {ProductVersion}");
				}
			}

			return string.Join(" | ", descriptionParts);
		}
	}

	public SelraTix.AppDeployToolkit.Detection.IAppDetectionRule
		ToPackageInfoDetectionRule() =>
		new SelraTix.AppDeployToolkit.Detection.MsiDetectionRule
		{
			ProductCode = ProductCode,
			ShouldCheckVersion = ShouldCheckVersion,
			Operator = SelectedOperator,
			ProductVersion = ProductVersion
		};

	public Win32LobAppRule ToWin32LobAppRule()
	{
		var msiRule = new Win32LobAppProductCodeRule
		{
			RuleType = Win32LobAppRuleType.Detection,
			ProductCode = ProductCode
		};

		// The rule matches on the product code alone unless checking is on and a version is given.
		if (ShouldCheckVersion && !string.IsNullOrEmpty(ProductVersion))
		{
			msiRule.ProductVersion = ProductVersion;
			msiRule.ProductVersionOperator =
			IAppDetectionRule.MapOperator(SelectedOperator);
		}

		return msiRule;
	}

	[RelayCommand]
	private async Task BrowseMsiFile()
	{
		var file = await _dialogManager.PickFile([".msi"]);
		if (file is not null && file.Path.IsNotEmpty())
		{
			try
			{
				// The finally block closes the database even when reading a row throws.
				MsiDatabaseManager.OpenDatabase(file.Path);
				var propertyTable = MsiDatabaseManager.GetDatabase()
					.FindTable("Property");

				// A missing Property table or row makes the null-conditional chain set the
				// property to null.
				ProductCode = propertyTable?.FindRows()
					.Where("Property", "ProductCode").GetSingleResult()?["Value"]
					.ValueAsString().Trim();

				ProductVersion = propertyTable?.FindRows()
					.Where("Property", "ProductVersion").GetSingleResult()?["Value"]
					.ValueAsString().Trim();
			}
			finally
			{
				MsiDatabaseManager.CloseDatabase();
			}
		}
	}

	[RelayCommand]
	private async Task Edit()
	{
		// Work on a copy so a cancelled dialog leaves this rule unchanged; setting the properties
		// afterwards updates bindings.
		var clone = new MsiDetectionRule(this);
		if (await _dialogManager.ShowDialogAsync(clone) == ContentDialogResult.Primary)
		{
			ProductCode = clone.ProductCode;
			ShouldCheckVersion = clone.ShouldCheckVersion;
			SelectedOperator = clone.SelectedOperator;
			ProductVersion = clone.ProductVersion;
		}
	}

	[RelayCommand]
	private async Task Save() => Validate();
}
