using System.Reflection;
using SelraTix.AppLibrary;
using SelraTix.CLBase;
using SelraTix.Registry;
using Xunit;

namespace SelraTix.Tests.Foundation;

public class FoundationPartsTests
{
    [Fact]
    public void RegParserReadsEveryValueType()
    {
        var path = Path.GetTempFileName();
        File.WriteAllLines(path, new[]
        {
            "Windows Registry Editor Version 5.00",
            "",
            @"[HKEY_LOCAL_MACHINE\SOFTWARE\Test]",
            @"@=""default""",
            @"""Str""=""a \""quoted\"" \\ text""",
            @"""Dw""=dword:0000000a",
            @"""Qw""=hex(b):0a,00,00,00,00,00,00,00",
            @"""Bin""=hex:01,02,\",
            @"  03",
            @"""Exp""=hex(2):25,00,54,00,25,00,00,00",
            @"""Multi""=hex(7):41,00,00,00,42,00,00,00,00,00",
            "",
            @"[HKEY_LOCAL_MACHINE\SOFTWARE\Test\Empty]",
        });

        var items = RegImportFile.Read(path).Items.ToList();

        Assert.All(items.Take(7), i => Assert.Equal(@"HKEY_LOCAL_MACHINE\SOFTWARE\Test", i.Key));
        Assert.Equal(("", "default", RegImportFileItemType.String), (items[0].Name, items[0].Value, items[0].Type));
        Assert.Equal(("Str", "a \"quoted\" \\ text"), (items[1].Name, items[1].Value));
        Assert.Equal(("10", RegImportFileItemType.DWord), (items[2].Value, items[2].Type));
        Assert.Equal(("0a00000000000000", RegImportFileItemType.QWord), (items[3].Value, items[3].Type));
        Assert.Equal(("010203", RegImportFileItemType.Binary), (items[4].Value, items[4].Type));
        Assert.Equal(("%T%", RegImportFileItemType.ExpandString), (items[5].Value, items[5].Type));
        Assert.Equal(RegImportFileItemType.MultiString, items[6].Type);
        Assert.Equal(new[] { "A", "B" }, items[6].Value.Split('\0', StringSplitOptions.RemoveEmptyEntries));
        // A key with no values still gets an entry.
        Assert.Equal(@"HKEY_LOCAL_MACHINE\SOFTWARE\Test\Empty", items[7].Key);
        Assert.Equal(8, items.Count);
    }

    private class RecordingCommand : CLCommand
    {
        public string[] Received;
        public override string[] Commands => new[] { "build", "b" };
        public override void Execute(string[] args) => Received = args;
    }

    [Fact]
    public void ExecutorPicksACommandByAnyNameAndRejectsAnUnknownOne()
    {
        var command = new RecordingCommand();
        var executor = new CommandLineExecutor(new ICLCommand[] { command });

        executor.Execute(new[] { "B", "x" });
        Assert.Equal(new[] { "B", "x" }, command.Received);

        var error = Assert.Throws<UnsupportedCLArgException>(() => executor.Execute(new[] { "nope" }));
        Assert.Equal("Unrecognized command: 'nope'.", error.Message);
        Assert.Throws<UnsupportedCLArgException>(() => executor.Execute(Array.Empty<string>()));
        Assert.Throws<ArgumentException>(() => new CommandLineExecutor(new ICLCommand[] { command, new RecordingCommand() }));
    }

    [Fact]
    public async Task AppLibrarySearchMatchesProductNamesWithoutVersionsLanguagesOrArchitectures()
    {
        // The catalogue service is not reachable here, so the client reads its local copy.
        var localLibrary = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "applibrary.json");
        File.WriteAllText(localLibrary, """
            [ { "Id": "1", "Name": "Foo Bar 3.0 (x64)" },
              { "Id": "2", "Name": "Java 8 Update 251" },
              { "Id": "3", "Name": "SQL Server 2019" } ]
            """);
        try
        {
            var search = new AppLibrarySearchService(new AppLibraryClient());
            await search.AppLibrary;

            Assert.Equal("1", Assert.Single(search.GetMatchingArticles("Foo Bar 2.1 x86 (en-US)")).Id);
            Assert.Equal("2", Assert.Single(search.GetMatchingArticles("Java(TM) 7 Update 80")).Id);
            // The year belongs to the product name and is kept.
            Assert.Empty(search.GetMatchingArticles("SQL Server 2022"));
            Assert.Empty(search.GetMatchingArticles("Baz"));
        }
        finally
        {
            File.Delete(localLibrary);
        }
    }
}
