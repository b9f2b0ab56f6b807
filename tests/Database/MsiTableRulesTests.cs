using System.Diagnostics;
using SelraTix.Database;
using SelraTix.Database.Exceptions;
using Xunit;

namespace SelraTix.Tests.DatabaseEngine;

[Collection("MsiDatabase")]
public class MsiTableRulesTests
{
    [Fact]
    public void TakenKeyGetsTheNextNumberWhenTheSettingsAskForIt()
    {
        using var db = new TemplateDatabase();
        MsiDataTable registry = MsiDatabaseUtils.FindOrInitPredefinedTable("Registry");

        MsiDataRow first = AddRegistry(registry, "Reg_1");
        MsiDataRow second = AddRegistry(registry, "Reg_1");

        Assert.Equal("Reg_1", first["Registry"].ValueAsString());
        Assert.Equal("Reg_2", second["Registry"].ValueAsString());
        Assert.Equal(2, db.SaveAndReopen().FindTable("Registry").Rows.Count);
    }

    [Fact]
    public void UniqueKeyIsAnIdentifierThatFitsTheColumn()
    {
        using var db = new TemplateDatabase();
        MsiDataTable components = db.Database.FindTable("Component");

        Assert.Equal("_7Zip_File_Manager_C", MsiDatabaseUtils.GenerateUniqueKey(components, "Component", "7-Zip File Manager", "_C"));
        MsiDatabaseUtils.InsertNewComponent("App_C");
        Assert.Equal("App1_C", MsiDatabaseUtils.GenerateUniqueKey(components, "Component", "App", "_C"));
        Assert.Equal(72, MsiDatabaseUtils.GenerateUniqueKey(components, "Component", new string('a', 100), "_C").Length);
    }

    [Fact]
    public void NewComponentIsConnectedToTheMainFeature()
    {
        using var db = new TemplateDatabase();

        MsiDatabaseUtils.InsertNewComponent("App_C");

        MsiDatabase reopened = db.SaveAndReopen();
        MsiDataRow featureComponent = Assert.Single(reopened.FindTable("FeatureComponents").Rows);
        Assert.Equal("App_C", featureComponent["Component_"].ValueAsString());
        Assert.Equal(featureComponent["Feature_"].ValueAsString(), MsiDatabaseUtils.GetMainFeatureKey());
    }

    [Fact]
    public void TakenSequenceMovesTheFollowingActionsUp()
    {
        using var db = new TemplateDatabase();
        MsiDataTable sequence = db.Database.FindTable("InstallExecuteSequence");
        MsiDataRow action = sequence.CreateRow();
        action["Action"].Value = "MyAction";
        action["Sequence"].Value = 1499;
        sequence.AddRow(action);

        MsiDatabaseUtils.UpdateSequences(sequence, 1499, action);

        MsiDataTable reopened = db.SaveAndReopen().FindTable("InstallExecuteSequence");
        Assert.Equal((short)1500, reopened.FindRows().Where("Action", "RemoveExistingProducts").GetSingleResult()["Sequence"].Value);
        Assert.Equal((short)1501, reopened.FindRows().Where("Action", "InstallInitialize").GetSingleResult()["Sequence"].Value);
        Assert.Equal((short)1600, reopened.FindRows().Where("Action", "ProcessComponents").GetSingleResult()["Sequence"].Value);
    }

    [Fact]
    public void ForeignKeyIndexFollowsAnEditedCell()
    {
        using var db = new TemplateDatabase();
        MsiDatabaseUtils.InsertNewComponent("First_C");
        MsiDatabaseUtils.InsertNewComponent("Second_C");
        MsiDataTable components = db.Database.FindTable("Component");
        MsiDataRow row = components.FindRows().Where("Component", "First_C").GetSingleResult();

        row["Directory_"].Value = "Other";

        Assert.Same(row, components.FindRows().Where("Directory_", "Other").OnlyIndexedSearch().GetSingleResult());
        Assert.Equal("Second_C", Assert.Single(components.FindRows().Where("Directory_", "TARGETDIR").OnlyIndexedSearch().GetResultList())["Component"].ValueAsString());
    }

    [Fact]
    public void KeyColumnCannotBeDroppedWhenRowsWouldCollide()
    {
        using var db = new TemplateDatabase();
        MsiDataTable table = db.Database.CreateCustomTable();
        table.TableName = "Custom";
        MsiDataColumn name = AddColumn(table, "Name", typeof(string), true);
        MsiDataColumn number = AddColumn(table, "Number", typeof(short), true);
        foreach (short value in new short[] { 1, 2 })
        {
            MsiDataRow row = table.CreateRow();
            row["Name"].Value = "Same";
            row["Number"].Value = value;
            table.AddRow(row);
        }

        Assert.Throws<PrimaryKeyViolatedException>(() => number.IsPrimaryKey = false);

        db.Database.AddTable(table);
        Assert.Equal(2, db.SaveAndReopen().FindTable("Custom").Rows.Count);
    }

    [Fact]
    public void DroppedTableTakesItsValidationRowsAlong()
    {
        using var db = new TemplateDatabase();
        MsiDataTable registry = MsiDatabaseUtils.FindOrInitPredefinedTable("Registry");

        db.Database.DeleteTable(registry);

        MsiDatabase reopened = db.SaveAndReopen();
        Assert.Null(reopened.FindTable("Registry"));
        Assert.Empty(reopened.FindTable("_Validation").FindRows().Where("Table", "Registry").GetResultList());
    }

    [Fact]
    public void FileVersionIsReadFromTheVersionResource()
    {
        string assembly = typeof(MsiDatabase).Assembly.Location;

        Assert.Equal(FileVersionInfo.GetVersionInfo(assembly).FileVersion, MsiDatabaseUtils.GetFileVersion(assembly));
        Assert.Null(MsiDatabaseUtils.GetFileVersion(System.IO.Path.Combine(AppContext.BaseDirectory, "Default.msi")));
    }

    private static MsiDataRow AddRegistry(MsiDataTable registry, string key)
    {
        MsiDataRow row = registry.CreateRow();
        row["Registry"].Value = key;
        row["Root"].Value = 2;
        row["Key"].Value = @"Software\Test";
        row["Component_"].Value = "Test_C";
        registry.AddRow(row, new AddRowSettings { PkColumnToAppend = "Registry", KeyGenerationMode = KeyGenerationMode.OnlyAppendIfExists });
        return row;
    }

    private static MsiDataColumn AddColumn(MsiDataTable table, string name, Type type, bool isPrimaryKey)
    {
        MsiDataColumn column = table.CreateColumn();
        column.ColumnName = name;
        column.DataType = type;
        column.Size = type == typeof(string) ? 72 : 2;
        column.IsRequired = true;
        column.IsPrimaryKey = isPrimaryKey;
        table.AddColumn(column);
        return column;
    }
}
