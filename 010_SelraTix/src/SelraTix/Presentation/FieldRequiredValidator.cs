namespace SelraTix.Presentation
{
    using SelraTix.Commons;

    /// <summary>
    /// A required field: null, empty or blank text fails.
    /// </summary>
    public class FieldRequiredValidator : IPropertyValidator
    {
        public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
        {
            return !string.IsNullOrWhiteSpace(objectToValidate.SafeToString());
        }
    }
}
