/*
 * Requires a non-empty value only when the editor model has one of four action kinds selected;
 * otherwise any value passes.
 */
using SelraTix.Commons;
using SelraTix.Presentation;

namespace SelraTix.UI.CustomActions
{
    public class PredefinedActionPathRequiredValidator : IPropertyValidator
    {
        public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
        {
            CustomActionsEditorModel model = sender as CustomActionsEditorModel;

            // For example, with IsMPFirewallException true and an empty value, the result is
            // false; with all four flags false, the result is true.
            return ((!model.IsAppendPrependTextInFile &&
                !model.IsMPFirewallException &&
                !model.IsRemoveAppendPrependTextInFile &&
                !model.IsMPReplaceStringInTextFile) ||
                objectToValidate.IsNotEmpty());
        }
    }
}
