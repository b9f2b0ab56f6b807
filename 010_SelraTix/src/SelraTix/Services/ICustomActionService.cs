/*
 * Contract for adding a public-folder custom action to the given MSI tables.
 */
using SelraTix.Database;

namespace SelraTix.Services
{
    public interface ICustomActionService
    {
        void AddPublicFolderCustomAction(MsiDataTable customActionTable, MsiDataTable installExecuteSequenceTable);
    }
}
