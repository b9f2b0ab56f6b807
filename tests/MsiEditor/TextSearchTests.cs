using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Services.Search;
using Xunit;

namespace SelraTix.Tests.MsiEditor;

/// <summary>
/// The cell searches behind the editor's find and replace (035 Services/Search, Models/TableSearch*).
/// </summary>
public class TextSearchTests
{
    [Fact]
    public void IgnoreCaseFindsEveryOccurrenceWithItsIndex()
    {
        var matches = new IgnoreCaseTextSearchService().Search("[INSTALLDIR]bin\\installdir.txt", "installdir");

        Assert.Equal(new[] { 1, 16 }, matches.Select(x => x.Index));
        Assert.Equal(new[] { "INSTALLDIR", "installdir" }, matches.Select(x => x.Value));
    }

    [Fact]
    public void MatchCaseSkipsOtherCase()
    {
        var matches = new MatchCaseTextSearchService().Search("[INSTALLDIR]bin\\installdir.txt", "installdir");

        Assert.Equal(16, Assert.Single(matches).Index);
    }

    [Fact]
    public void OccurrencesDoNotOverlap()
    {
        Assert.Single(new IgnoreCaseTextSearchService().Search("aaa", "aa"));
    }

    [Fact]
    public void WholeWordMatchesOnlyTheWholeCell()
    {
        var search = new WholeWordIgnoreCaseTextSearchService();

        Assert.Empty(search.Search("ProductName2", "ProductName"));
        Assert.Equal("ProductName", Assert.Single(search.Search("productname", "ProductName")).Value);
        Assert.Empty(new WholeWordMatchCaseTextSearchService().Search("productname", "ProductName"));
    }

    [Fact]
    public void RegexReturnsEachMatch()
    {
        var matches = new RegexIgnoreCaseTextSearchService().Search("[#File1] [#FILE2]", @"\[#file\d\]");

        Assert.Equal(new[] { "[#File1]", "[#FILE2]" }, matches.Select(x => x.Value));
        Assert.Empty(new RegexMatchCaseTextSearchService().Search("[#FILE2]", @"\[#file\d\]"));
    }

    [Fact]
    public void SearchResultIsSortedAndReplacesOnlyOutsideSystemTables()
    {
        var result = new TableSearchResult(new[]
        {
            Match("Property"),
            Match("_Streams"),
            Match("File"),
        });

        Assert.Equal(new[] { "_Streams", "File", "Property" }, result.TableSearchMatches.Select(x => x.TableName));
        Assert.Equal(new[] { "File", "Property" }, result.WritableTableSearchMatches.Select(x => x.TableName));
    }

    private static TableSearchMatch Match(string table) =>
        new(table, new MsiDataRowPrimaryKey("Key"), "Value", "text", new List<SearchMatch> { new("text", 0) });
}
