namespace SelraTix.Presentation
{
    using System.Linq;
    using SelraTix.Commons;

    /// <summary>
    /// Digits only; an empty value passes (pair it with FieldRequiredValidator where a value is
    /// required).
    /// </summary>
    public class NumbersOnlyValidator : IPropertyValidator
    {
        public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
        {
            return objectToValidate.SafeToString().All(char.IsDigit);
        }
    }
}
