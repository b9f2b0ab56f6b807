/*
 * Writes a T config into a TS target; both type parameters are contravariant.
 */
namespace SelraTix.Commons.Config
{
    public interface IConfigWriter<in T, in TS>
    {
        void Write(TS target, T config);
    }
}
