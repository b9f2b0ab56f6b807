/*
 * Contract for what happens to a row that refers to a row being deleted.
 */
namespace SelraTix.Database.Config
{
    public interface IReferenceCascadeDeleteAction
    {
        void Delete(MsiDataRow deletedRow, MsiDataRow referencedRow);
    }
}
