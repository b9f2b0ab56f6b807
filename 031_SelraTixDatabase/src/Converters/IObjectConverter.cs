/*
 * Turns one value into another value.
 */
namespace SelraTix.Database.Converters
{
    public interface IObjectConverter
    {
        object Convert(object value);
    }
}
