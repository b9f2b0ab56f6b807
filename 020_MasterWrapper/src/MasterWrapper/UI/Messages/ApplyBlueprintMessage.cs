using SelraTix.Blueprints.Api.Models;

namespace MasterWrapper.UI.Messages;

/// <summary>
/// Sent when the user applies a blueprint; each page takes the part of the recipe it edits.
/// </summary>
internal class ApplyBlueprintMessage
{
    public ApplyBlueprintMessage(BlueprintLookup blueprintLookup)
    {
        BlueprintLookup = blueprintLookup;
    }

    public BlueprintLookup BlueprintLookup { get; }
}
