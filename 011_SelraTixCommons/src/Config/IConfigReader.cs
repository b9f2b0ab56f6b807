/*
 * Contract for reading a T from a TS; T is covariant and TS is contravariant.
 */
namespace SelraTix.Commons.Config
{
    public interface IConfigReader<out T, in TS>
    {
        T Read(TS source);
    }
}
