/*
 * Offers the predefined Register DLL custom action, available only with a Pro license. The action
 * adds MP_RegisterDll.dll to the Binary table and creates a CustomAction entry that calls
 * RegisterDll under the NOT REMOVE condition. Without Pro, the Pro-required window is shown
 * instead. SelectionName marks the entry with *Pro until a license is activated.
 */
using SelraTix.Database;
using SelraTix.Msi.Builder;
using System.Threading.Tasks;
using SelraTix.Shared;
using SelraTix.Commons.Events;
using SelraTix.Events;

namespace SelraTix.UI.CustomActions.Predefined_CA;

public class PredefinedCARegisterDllViewModel : PredefinedCABaseRegisterDllViewModel
{
    /// <summary>
    /// new hides the base class's static Id; GetId returns this value so that calls through the
    /// base type get it.
    /// </summary>
    public new static readonly string Id = "MP_SetRegisterDll";
    public new static readonly string DisplayName = "Register DLL";

    public PredefinedCARegisterDllViewModel(MsiDataRow row) : base(row)
    {

    }

    /// <summary>
    /// The name is recomputed on every read, and UpdateProFields raises the change so bound lists
    /// show it without the *Pro suffix.
    /// </summary>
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
            // The arguments give the action name, its Id, the binary, the exported entry
            // RegisterDll, the condition and the sequence value.
            PredefinedActions.AddPredefinedCustomAction(cusotmActionTable, "MP_RegisterDll", "MP_SetRegisterDll", "MP_RegisterDll.dll", "RegisterDll", string.Empty, "NOT REMOVE", 5010);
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
