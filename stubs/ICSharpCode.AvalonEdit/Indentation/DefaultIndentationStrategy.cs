// Stand-in for AvalonEdit's indentation strategies (the package is not served here). The stand-in
// editor takes no typing, so no line is ever indented through them.
namespace ICSharpCode.AvalonEdit.Indentation
{
    public interface IIndentationStrategy
    {
    }

    public class DefaultIndentationStrategy : IIndentationStrategy
    {
    }
}
