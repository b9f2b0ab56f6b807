using SelraTix.Database;
using SelraTix.Database.Exceptions;
using Xunit;

namespace SelraTix.Tests.DatabaseEngine;

[Collection("MsiDatabase")]
public class MsiDatabaseTests
{
    [Fact]
    public void OpenedDatabaseListsItsTablesAndRows()
    {
        using var db = new TemplateDatabase();

        Assert.Contains(db.Database.Tables, x => x.TableName == "InstallExecuteSequence");
        Assert.Contains(db.Database.Tables, x => x.TableName == "_Validation");
        Assert.Equal("Default", db.Database.FindTable("Property").FindRows().Where("Property", "ProductName").GetSingleResult()["Value"].ValueAsString());
        Assert.Equal((short)4000, db.Database.FindTable("InstallExecuteSequence").FindRows().Where("Action", "InstallFiles").GetSingleResult()["Sequence"].Value);
    }

    [Fact]
    public void RowIsFoundByAllItsKeyColumnsInAnyOrder()
    {
        using var db = new TemplateDatabase();

        MsiDataRow row = db.Database.FindTable("_Validation").FindRows().Where("Column", "Value").Where("Table", "Property").GetSingleResult();

        Assert.NotNull(row);
        Assert.Equal("Property", row["Table"].ValueAsString());
        Assert.Equal("Value", row["Column"].ValueAsString());
    }

    [Fact]
    public void NewDatabaseGetsItsOwnProductAndUpgradeCode()
    {
        using var db = new TemplateDatabase();

        string productCode = MsiDatabaseUtils.GetProperty("ProductCode");
        Assert.Matches("^{[0-9A-F-]{36}}$", productCode);
        Assert.NotEqual("{00000000-0000-0000-0000-000000000000}", productCode);
        Assert.NotEqual(productCode, MsiDatabaseUtils.GetProperty("UpgradeCode"));
    }

    [Fact]
    public void AddedEditedAndDeletedRowsAreSaved()
    {
        using var db = new TemplateDatabase();
        MsiDataTable properties = db.Database.FindTable("Property");
        MsiDataRow row = properties.CreateRow();
        row["Property"].Value = "NEWPROPERTY";
        row["Value"].Value = "first";
        properties.AddRow(row);
        row["Value"].Value = "second";
        properties.DeleteRow(properties.FindRows().Where("Property", "ALLUSERS").GetSingleResult());

        db.SaveAndReopen();

        Assert.Equal("second", MsiDatabaseUtils.GetProperty("NEWPROPERTY"));
        Assert.Null(MsiDatabaseUtils.GetProperty("ALLUSERS"));
    }

    [Fact]
    public void StreamCellIsSavedAndReadBack()
    {
        using var db = new TemplateDatabase();
        MsiDataTable icons = db.Database.FindTable("Icon");
        MsiDataRow row = icons.CreateRow();
        row["Name"].Value = "App.ico";
        row["Data"].Value = new byte[] { 0, 0, 1, 0, 42 };
        icons.AddRow(row);

        MsiDatabase reopened = db.SaveAndReopen();

        using var data = (Stream)reopened.FindTable("Icon").FindRows().Where("Name", "App.ico").GetSingleResult()["Data"].Value;
        using var copy = new MemoryStream();
        data.CopyTo(copy);
        Assert.Equal(new byte[] { 0, 0, 1, 0, 42 }, copy.ToArray());
        Assert.NotNull(reopened.FindTable("_Streams").FindRows().Where("Name", "Icon.App.ico").GetSingleResult());
    }

    [Fact]
    public void StreamCellOfAColumnNotNamedDataIsReplaced()
    {
        using var db = new TemplateDatabase();
        MsiDataTable certificates = MsiDatabaseUtils.FindOrInitPredefinedTable("MsiDigitalCertificate");
        MsiDataRow row = certificates.CreateRow();
        row["DigitalCertificate"].Value = "Signer";
        row["CertData"].Value = new byte[] { 1, 2, 3 };
        certificates.AddRow(row);

        row["CertData"].Value = new byte[] { 4, 5 };

        MsiDatabase reopened = db.SaveAndReopen();
        using var data = (Stream)reopened.FindTable("MsiDigitalCertificate").FindRows().Where("DigitalCertificate", "Signer").GetSingleResult()["CertData"].Value;
        using var copy = new MemoryStream();
        data.CopyTo(copy);
        Assert.Equal(new byte[] { 4, 5 }, copy.ToArray());
    }

    [Fact]
    public void ChangedPrimaryKeyReplacesTheRowInTheFile()
    {
        using var db = new TemplateDatabase();
        MsiDataRow row = db.Database.FindTable("Property").FindRows().Where("Property", "Manufacturer").GetSingleResult();

        row["Property"].Value = "ARPCONTACT";

        Assert.False(row.AddedToTable);
        db.SaveAndReopen();
        Assert.Null(MsiDatabaseUtils.GetProperty("Manufacturer"));
        Assert.Equal("Default", MsiDatabaseUtils.GetProperty("ARPCONTACT"));
    }

    [Fact]
    public void RowWithATakenPrimaryKeyIsRefused()
    {
        using var db = new TemplateDatabase();
        MsiDataTable properties = db.Database.FindTable("Property");
        MsiDataRow row = properties.CreateRow();
        row["Property"].Value = "ProductName";
        row["Value"].Value = "Other";

        Assert.Throws<PrimaryKeyViolatedException>(() => properties.AddRow(row));

        db.SaveAndReopen();
        Assert.Equal("Default", MsiDatabaseUtils.GetProperty("ProductName"));
    }

    [Fact]
    public void RequiredCellCannotBeEmptied()
    {
        using var db = new TemplateDatabase();
        MsiDataRow row = db.Database.FindTable("Property").FindRows().Where("Property", "ProductName").GetSingleResult();

        Assert.Throws<ValueRequiredException>(() => row["Value"].Value = null);
    }

    [Fact]
    public void TableIsExportedAndImported()
    {
        using var db = new TemplateDatabase();
        string exported = System.IO.Path.Combine(db.Folder, "Property.idt");
        db.Database.ExportTable("Property", exported);
        Assert.Contains("ProductName\tDefault", File.ReadAllText(exported));

        string imported = System.IO.Path.Combine(db.Folder, "Error.idt");
        File.WriteAllText(imported, "Error\tMessage\r\ni2\tL0\r\nError\tError\r\n1000\tSomething went wrong.\r\n");
        db.Database.ImportTable(imported, "Error");

        MsiDatabase reopened = db.SaveAndReopen();
        Assert.Equal("Something went wrong.", reopened.FindTable("Error").FindRows().Where("Error", 1000).GetSingleResult()["Message"].ValueAsString());
        Assert.NotNull(reopened.FindTable("_Validation").FindRows().Where("Table", "Error").Where("Column", "Message").GetSingleResult());
    }

    [Fact]
    public void PredefinedTableIsAddedWithItsValidationRows()
    {
        using var db = new TemplateDatabase();

        MsiDataTable registry = MsiDatabaseUtils.FindOrInitPredefinedTable("Registry");
        MsiDataRow row = registry.CreateRow();
        row["Registry"].Value = "Reg1";
        row["Root"].Value = 2;
        row["Key"].Value = @"Software\Test";
        row["Component_"].Value = "Test_C";
        registry.AddRow(row);

        MsiDatabase reopened = db.SaveAndReopen();
        Assert.Equal(@"Software\Test", reopened.FindTable("Registry").FindRows().Where("Registry", "Reg1").GetSingleResult()["Key"].ValueAsString());
        Assert.Equal("Component", reopened.FindTable("_Validation").FindRows().Where("Table", "Registry").Where("Column", "Component_").GetSingleResult()["KeyTable"].ValueAsString());
    }

    [Fact]
    public void SummaryInformationIsSaved()
    {
        using var db = new TemplateDatabase();
        db.Database.SummaryInfo.Title = "Test Package";
        db.Database.SummaryInfo.Author = "Tester";
        db.Database.SummaryInfo.Keywords = "Installer, Test";

        MsiDatabase reopened = db.SaveAndReopen();

        Assert.Equal("Test Package", reopened.SummaryInfo.Title);
        Assert.Equal("Tester", reopened.SummaryInfo.Author);
        Assert.Equal("Installer, Test", reopened.SummaryInfo.Keywords);
    }

    [Fact]
    public void RollbackDiscardsChanges()
    {
        using var db = new TemplateDatabase();
        MsiDatabaseUtils.SetProperty("ProductName", "Changed");

        db.Database.Rollback();

        Assert.Equal("Default", MsiDatabaseUtils.GetProperty("ProductName"));
        Assert.False(db.Database.HasPendingChanges);
    }
}
