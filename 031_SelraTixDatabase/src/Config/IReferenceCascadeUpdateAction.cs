/*
 * Contract for carrying a changed value from one cell into a dependent cell.
 */
namespace SelraTix.Database.Config
{
    public interface IReferenceCascadeUpdateAction
    {
        void Update(MsiDataObject source, MsiDataObject target);
    }
}
