/*
 * Returns the Value cell of the Property row that shares the edited row's primary key. It gives
 * null when the table, a single matching row or the cell is missing.
 */
using SelraTix.Database;
using SelraTix.Models;
using System.Linq;

namespace SelraTix.Config
{
    internal class PropertyValueResolver : IValueResolver<TableEditorRow, string>
    {
        public string Resolve(TableEditorRow inObject)
        {
            return MsiDatabaseManager.GetDatabase().FindTable("Property")?.FindRows().Where(inObject.PrimaryKey).GetSingleResult()?["Value"]?.ValueAsString();
        }
    }
}
