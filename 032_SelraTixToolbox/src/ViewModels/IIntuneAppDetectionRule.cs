/*
 * Declares the text each Intune app detection rule offers for display.
 */
namespace SelraTix.Toolbox.ViewModels
{
    internal interface IIntuneAppDetectionRule
    {
        string DisplayValue { get; }
    }
}
