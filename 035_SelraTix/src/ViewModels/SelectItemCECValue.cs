namespace SelraTix.ViewModels
{
    /// <summary>
    /// A selectable value: the key written to the cell and the text shown for it.
    /// </summary>
    public class SelectItemCECValue
    {
        public SelectItemCECValue(object key, object displayValue)
        {
            Key = key;
            DisplayValue = displayValue;
        }

        public object Key { get; }

        public object DisplayValue { get; }
    }
}
