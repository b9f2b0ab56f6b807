using SelraTix.Database;
using SelraTix.Services;
using Xunit;

namespace SelraTix.Tests.MsiEditor
{
    /// <summary>
    /// Formatted text resolution (035 Services/FormattedTypeParsingService and its resolvers).
    /// </summary>
    public class FormattedTextTests
    {
        [Fact]
        public void NestedBracketGivesOneReplacement()
        {
            Environment.SetEnvironmentVariable("FTT_OUTER[%FTT_INNER]", "outer");
            Environment.SetEnvironmentVariable("FTT_INNER", "inner");

            Assert.Equal("a-outer-b", new FormattedTypeParsingService().Parse("a-[%FTT_OUTER[%FTT_INNER]]-b"));
        }
    }
}

namespace SelraTix.UI.FileEditor
{
    // Stand-in for the WPF file editor that the table resolvers ask for target paths.
    internal class FileEditorViewModel
    {
        public DirectoryTree DirectoryTree => null!;
    }

    internal class DirectoryTree
    {
        public string GetMsiTargetPath(MsiDataRow row) => null!;
    }
}
