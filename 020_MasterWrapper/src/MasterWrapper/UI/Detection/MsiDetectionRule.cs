/*
 * Provides an editable view model for a detection rule that identifies an installed MSI by its
 * product code, with an optional version comparison. The factory builds this model empty, from a
 * toolkit MsiDetectionRule, or from a ProductCodeDetection. Its untyped Create picks the overload
 * from the input's runtime type. Editing works on a copy shown in a dialog, and the values are
 * written back only when the primary button is chosen. The browse command fills the product code
 * and version from an .msi file's Property table, and ToPackageInfoDetectionRule turns the current
 * values back into a toolkit rule.
 */
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.AppDeployToolkit.Detection;
using SelraTix.Blueprints.Api.Models;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Windows.Storage.Pickers;

namespace MasterWrapper.UI.Detection;

internal class MsiDetectionRuleFactory(IDialogManager dialogManager) : IDetectionRuleFactory<SelraTix.AppDeployToolkit.Detection.MsiDetectionRule>, IDetectionRuleFactory, IDetectionRuleFactory<ProductCodeDetection>
{
    public IAppDetectionRule Create()
    {
        return new MsiDetectionRule(dialogManager);
    }

    public IAppDetectionRule Create(SelraTix.AppDeployToolkit.Detection.MsiDetectionRule rule)
    {
        return new MsiDetectionRule(dialogManager, rule);
    }

    public IAppDetectionRule Create(ProductCodeDetection rule)
    {
        return new MsiDetectionRule(dialogManager, rule);
    }

    /// <summary>
    /// Any input that is not one of the two supported rule types throws ArgumentException.
    /// </summary>
    IAppDetectionRule IDetectionRuleFactory.Create(object input)
    {
        return input switch
        {
            SelraTix.AppDeployToolkit.Detection.MsiDetectionRule detectionRule => Create(detectionRule),
            ProductCodeDetection productCodeDetection => Create(productCodeDetection),
            _ => throw new ArgumentException($"Unsupported input type: {input.GetType()}", nameof(input))
        };
    }
}

internal partial class MsiDetectionRule : ObservableValidatorExt, IAppDetectionRule
{
    /// <summary>
    /// Keys are the operator values that get stored and exported. Values are the labels that
    /// Description shows.
    /// </summary>
    private static readonly ImmutableList<KeyValuePair<string, string>> OperatorCollection =
    [
        new("Equals", "Equals"),
        new("NotEqualTo", "Not equal to"),
        new("GreaterThanOrEqualTo", "Greater than or equal to"),
        new("GreaterThan", "Greater than"),
        new("LessThanOrEqualTo", "Less than or equal to"),
        new("LessThan", "Less than"),
    ];

    private readonly IDialogManager _dialogManager;

    /// <summary>
    /// ProductCode does not notify Description, because Description never reads it.
    /// </summary>
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "ProductCode is required.")]
    [ValidGuid(ErrorMessage = "ProductCode must be a valid GUID.")]
    private string _productCode;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private bool _shouldCheckVersion;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private string _selectedOperator;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(Description))]
    [ValidVersion(ErrorMessage = "ProductVersion must be a valid version.")]
    private string _productVersion;

    public MsiDetectionRule(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
        // A new rule starts with the "Equals" operator. The other constructors copy the operator
        // as given.
        _selectedOperator = OperatorCollection[0].Key;
    }

    public MsiDetectionRule(IDialogManager dialogManager, ProductCodeDetection rule)
    {
        _dialogManager = dialogManager;
        _productCode = rule.Productcode;
        // A missing flag is treated as false.
        _shouldCheckVersion = rule.IsCheckVersionEnabled ?? default;
        _selectedOperator = rule.Operator;
        _productVersion = rule.Version;
    }

    public MsiDetectionRule(IDialogManager dialogManager, SelraTix.AppDeployToolkit.Detection.MsiDetectionRule rule)
    {
        _dialogManager = dialogManager;
        _productCode = rule.ProductCode;
        _shouldCheckVersion = rule.ShouldCheckVersion;
        _selectedOperator = rule.Operator;
        _productVersion = rule.ProductVersion;
    }

    /// <summary>
    /// Edit uses this copy so that dialog changes leave this instance untouched unless they are
    /// confirmed.
    /// </summary>
    public MsiDetectionRule(MsiDetectionRule self)
    {
        _dialogManager = self._dialogManager;
        _productCode = self._productCode;
        _shouldCheckVersion = self._shouldCheckVersion;
        _selectedOperator = self._selectedOperator;
        _productVersion = self._productVersion;
    }

    public ImmutableList<KeyValuePair<string, string>> Operators => OperatorCollection;

    public string DisplayValue => "MSI Product Code";

    public string Description
    {
        get
        {
            List<string> result = [$"Check version: {ShouldCheckVersion}"];

            if (ShouldCheckVersion)
            {
                if (!string.IsNullOrEmpty(SelectedOperator))
                {
                    // Unknown keys give a default pair whose Value is null, so the text becomes
                    // just "Operator: ". For example, true, "GreaterThan" and "1.2" produce "Check
                    // version: True | Operator: Greater than | ProductVersion: 1.2".
                    result.Add("Operator: " + OperatorCollection.Where(x => x.Key.Equals(SelectedOperator)).FirstOrDefault().Value);
                }

                if (!string.IsNullOrEmpty(ProductVersion))
                {
                    result.Add("ProductVersion: " + ProductVersion);
                }
            }

            return string.Join(" | ", result);
        }
    }

    public SelraTix.AppDeployToolkit.Detection.IAppDetectionRule ToPackageInfoDetectionRule()
    {
        return new SelraTix.AppDeployToolkit.Detection.MsiDetectionRule
        {
            ProductCode = ProductCode,
            ShouldCheckVersion = ShouldCheckVersion,
            Operator = SelectedOperator,
            ProductVersion = ProductVersion
        };
    }

    [RelayCommand]
    private async Task BrowseMsiFile()
    {
        PickFileResult file = await _dialogManager.PickFile([".msi"]);

        // A cancelled picker or an empty path skips reading, so the existing values stay as they
        // are.
        if (file is not null && file.Path.IsNotEmpty())
        {
            try
            {
                MsiDatabaseManager.OpenDatabase(file.Path, null);
                MsiDataTable dataTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
                // Null-conditionals make the whole chain null when the Property table or the row
                // is missing, and then the property is cleared.
                ProductCode = dataTable?.FindRows()
                              .Where("Property", "ProductCode")
                              .GetSingleResult()?["Value"]
                              .ValueAsString().Trim();
                ProductVersion = dataTable?.FindRows()
                                 .Where("Property", "ProductVersion")
                                 .GetSingleResult()?["Value"]
                                 .ValueAsString().Trim();
            }
            finally
            {
                // The database is closed in finally, so a read failure still releases it before
                // the exception propagates.
                MsiDatabaseManager.CloseDatabase();
            }
        }
    }

    [RelayCommand]
    private async Task Edit()
    {
        MsiDetectionRule clone = new(this);

        // Fields are copied back one by one only when the primary button is chosen. Any other
        // result discards the clone.
        if (await _dialogManager.ShowDialogAsync(clone) is ContentDialogResult.Primary)
        {
            ProductCode = clone.ProductCode;
            ShouldCheckVersion = clone.ShouldCheckVersion;
            SelectedOperator = clone.SelectedOperator;
            ProductVersion = clone.ProductVersion;
        }
    }

    [RelayCommand]
    private async Task Save()
    {
        // Saving only runs validation, and any errors are raised through the NotifyDataErrorInfo
        // properties.
        Validate();
    }
}
