using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V4
{
    /// <summary>
    /// A boolean ADT session variable backed by <see cref="bool"/>; represented in the
    /// script as <c>$true</c> and <c>$false</c>.
    /// </summary>
    public class AdtSessionBoolVariable : AdtSessionVariable<bool>
    {
        /// <param name="adtSession">The <c>$adtSession</c> hashtable to read/write the variable in.</param>
        /// <param name="variableName">The name of the variable within the hashtable.</param>
        /// <param name="optional">Whether the variable should be removed when set to its default value.</param>
        public AdtSessionBoolVariable(HashTable adtSession, string variableName, bool optional = false)
            : base(adtSession, variableName, optional, "$false")
        {
        }

        /// <inheritdoc />
        public override bool Value {
            get {
                // RawValue already falls back to "$false" when the variable is absent from the
                // hashtable.
                string text = RawValue;
                if (string.IsNullOrEmpty(text)) {
                    return false;
                }
                // Strips the PowerShell "$" before parsing; anything unparsable such as "$null" or
                // an expression reads as false.
                return bool.TryParse(text.TrimStart('$'), out bool result) && result;
            }
            set {
                // Yields "$true" or "$false"; lower case keeps the text equal to the "$false"
                // default so an optional variable is removed when set to false.
                RawValue = "$" + value.ToString().ToLower();
            }
        }
    }
}
