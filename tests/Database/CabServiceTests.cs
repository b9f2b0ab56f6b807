using SelraTix.Database;
using SelraTix.Database.Exceptions;
using Xunit;

namespace SelraTix.Tests.DatabaseEngine;

[Collection("MsiDatabase")]
public class CabServiceTests
{
    [Fact]
    public void CabinetInsideThePackageIsBuiltAndExtracted()
    {
        using var db = new TemplateDatabase();
        MsiDataRow mediaRow = AddFiles(db, "#Data1.cab", ("readme.txt", "Read me"), ("app.bin", new string('x', 50000)));

        db.Database.BuildCab(new CabBuildRequest(mediaRow, CompressionLevel.Normal, 0));
        MsiDatabase reopened = db.SaveAndReopen();
        Directory.Delete(System.IO.Path.Combine(db.Folder, "App"), true);

        Assert.NotNull(reopened.FindTable("_Streams").FindRows().Where("Name", "Data1.cab").GetSingleResult());
        reopened.ExtractCab("#Data1.cab");
        Assert.Equal("Read me", File.ReadAllText(System.IO.Path.Combine(db.Folder, "App", "readme.txt")));
        Assert.Equal(50000, new FileInfo(System.IO.Path.Combine(db.Folder, "App", "app.bin")).Length);
    }

    [Fact]
    public void CabinetBesideThePackageGivesSingleFilesBack()
    {
        using var db = new TemplateDatabase();
        MsiDataRow mediaRow = AddFiles(db, "Data1.cab", ("one.txt", "One"), ("two.txt", "Two"));
        db.Database.BuildCab(new CabBuildRequest(mediaRow, CompressionLevel.None, 0));
        File.Delete(System.IO.Path.Combine(db.Folder, "App", "two.txt"));

        db.Database.ExtractFiles(new[] { "two.txt" });

        Assert.True(File.Exists(System.IO.Path.Combine(db.Folder, "Data1.cab")));
        Assert.Equal("Two", File.ReadAllText(System.IO.Path.Combine(db.Folder, "App", "two.txt")));
    }

    [Fact]
    public void MissingSourceFilesStopTheBuild()
    {
        using var db = new TemplateDatabase();
        MsiDataRow mediaRow = AddFiles(db, "#Data1.cab", ("one.txt", "One"), ("two.txt", "Two"));
        File.Delete(System.IO.Path.Combine(db.Folder, "App", "one.txt"));

        var e = Assert.Throws<CabBuildFilesNotFoundException>(() => db.Database.BuildCab(new CabBuildRequest(mediaRow, CompressionLevel.Normal, 0)));

        Assert.Equal(System.IO.Path.Combine(db.Folder, "App", "one.txt"), Assert.Single(e.MissingFiles));
    }

    /// <summary>
    /// Adds the files under INSTALLDIR ("App" beside the package), one component each, with the
    /// File key equal to the name, and the media row that holds them.
    /// </summary>
    private static MsiDataRow AddFiles(TemplateDatabase db, string cabinet, params (string Name, string Content)[] files)
    {
        MsiDataTable directories = db.Database.FindTable("Directory");
        MsiDataRow installDir = directories.CreateRow();
        installDir["Directory"].Value = "INSTALLDIR";
        installDir["Directory_Parent"].Value = "TARGETDIR";
        installDir["DefaultDir"].Value = "App";
        directories.AddRow(installDir);
        Directory.CreateDirectory(System.IO.Path.Combine(db.Folder, "App"));

        MsiDataTable fileTable = db.Database.FindTable("File");
        int sequence = 0;
        foreach (var file in files)
        {
            File.WriteAllText(System.IO.Path.Combine(db.Folder, "App", file.Name), file.Content);
            string component = MsiDatabaseUtils.GenerateUniqueKey(db.Database.FindTable("Component"), "Component", file.Name, "_C");
            MsiDatabaseUtils.InsertNewComponent(component, 0, file.Name);

            MsiDataRow row = fileTable.CreateRow();
            row["File"].Value = file.Name;
            row["Component_"].Value = component;
            row["FileName"].Value = file.Name;
            row["FileSize"].Value = file.Content.Length;
            row["Sequence"].Value = ++sequence;
            fileTable.AddRow(row);
        }

        MsiDataTable media = db.Database.FindTable("Media");
        MsiDataRow mediaRow = MsiDatabaseUtils.InitMediaRow(media, cabinet, sequence);
        media.AddRow(mediaRow);
        return mediaRow;
    }
}
