/*
 * Yes-or-no test of whether a parent row and a child row belong together.
 */
namespace SelraTix.Database.Config
{
    public interface IReferencePredicate
    {
        bool Test(MsiDataRow parent, MsiDataRow child);
    }
}
