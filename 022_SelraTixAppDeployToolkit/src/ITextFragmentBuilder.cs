/*
 * Builds a text fragment of type T from raw text.
 */
namespace SelraTix.AppDeployToolkit;

public interface ITextFragmentBuilder<T> where T : ITextFragment
{
    T Build(string text);
}
