namespace MasterWrapper.AppDeployToolkit
{
    using global::System;
    using global::System.ComponentModel;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.IO;
    using global::System.Runtime.CompilerServices;
    using global::System.Runtime.InteropServices;
    using global::System.Text;

    internal class Function : global::MasterWrapper.AppDeployToolkit.CompositeTextFragment
    {
        public const string StartString = "function";
        public const string EndString = "}";
        public Function(int level) :
            base(global::MasterWrapper.AppDeployToolkit.CompositeTextDirection.AppendLine, level)
        {
        }
    }
    public class MultiLineCommentFragment : global::MasterWrapper.AppDeployToolkit.CompositeTextFragment
    {
        public const string StartString = "<#";
        public const string EndString = "#>";
        public MultiLineCommentFragment(int level) :
            base(global::MasterWrapper.AppDeployToolkit.CompositeTextDirection.AppendLine, 0)
        {
        }
    }
    public class SingleLineCommentFragment : global::MasterWrapper.AppDeployToolkit.TextLine
    {
        public const string StartString = "#";
        public SingleLineCommentFragment(string line) :
            base(line)
        {
        }
    }
    public class TextLine : global::MasterWrapper.AppDeployToolkit.TextFragment
    {
        public static readonly global::MasterWrapper.AppDeployToolkit.TextLine Empty = new TextLine(string.Empty);
        public TextLine(string line)
        {
            Text = line;
        }
        public override string Text { get; set; }
    }
}
namespace MasterWrapper.AppDeployToolkit
{
    public enum CompositeTextDirection
    {
        Append,
        AppendLine,
    }
}
