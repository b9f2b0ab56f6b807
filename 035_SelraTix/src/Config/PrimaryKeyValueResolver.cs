/*
 * Returns the edited row's primary key as text, via ToString.
 */
using SelraTix.Models;

namespace SelraTix.Config
{
    public class PrimaryKeyValueResolver : IValueResolver<TableEditorRow, string>
    {
        public string Resolve(TableEditorRow inObject)
        {
            return inObject.PrimaryKey.ToString();
        }
    }
}
