/*
 * Offers the predefined Unregister DLL custom action, available only with a Pro license. It uses
 * the same MP_RegisterDll.dll binary as Register DLL, calls its UnregisterDll entry and runs when
 * REMOVE equals ALL, compared without case. Without Pro, the Pro-required window is shown instead,
 * and SelectionName carries a *Pro suffix until LicenseActivatedEvent raises its change.
 */
using System.Threading.Tasks;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Events;
using SelraTix.Msi.Builder;
using SelraTix.Shared;

namespace SelraTix.UI.CustomActions.Predefined_CA;

public class PredefinedCAUnregisterDllViewModel : PredefinedCABaseRegisterDllViewModel
{
    /// <summary>
    /// new hides the base class's static Id; the GetId override returns this value through the base
    /// type.
    /// </summary>
    public new static readonly string Id = "MP_SetUnregisterDll";
    public new static readonly string DisplayName = "Unregister DLL";

    public PredefinedCAUnregisterDllViewModel(MsiDataRow row) : base(row)
    {

    }

    public static string SelectionName => ProLicenseFeatureController.IsProLicense
        ? DisplayName
        : DisplayName + " *Pro";

    public static async Task AddCustomAction()
    {
        if (ProLicenseFeatureController.IsProLicense)
        {
            MsiDataTable cusotmActionTable = MsiDatabaseUtils.FindOrInitPredefinedTable("CustomAction");
            MsiDataTable binaryTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Binary");

            PredefinedActions.AddBinary("MP_RegisterDll.dll", binaryTable);
            // The same binary name is added as for Register DLL, and this entry point is paired
            // with the REMOVE~="ALL" condition and sequence 2620.
            PredefinedActions.AddPredefinedCustomAction(cusotmActionTable, "MP_UnregisterDll", "MP_SetUnregisterDll", "MP_RegisterDll.dll", "UnregisterDll", string.Empty, "REMOVE~=\"ALL\"", 2620);
        }
        else
        {
            await ProLicenseFeatureController.ShowProRequiredWindow();
        }
    }

    public override string? GetId()
    {
        return Id;
    }

    public override string? GetDisplayName()
    {
        return DisplayName;
    }

    [EventListener(Event = typeof(LicenseActivatedEvent))]
    private void UpdateProFields()
    {
        OnPropertyChanged(nameof(SelectionName));
    }
}
