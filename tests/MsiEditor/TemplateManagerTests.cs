using SelraTix.Commons;
using SelraTix.Templates;
using Xunit;

namespace SelraTix.Tests.MsiEditor;

/// <summary>
/// The editor's template manager (013): shared templates and PowerShell properties under one folder, the
/// user's own under another, the user's copy winning by name.
/// </summary>
public class TemplateManagerTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("templates-").FullName;

    private string Shared => Path.Combine(_folder, "shared");

    private string User => Path.Combine(_folder, "user");

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public void RemovingAPowerShellPropertyOfBothFiles_RemovesItFromTheMergedView()
    {
        var file = "<TemplatePowerShellProperties><TemplatePowerShellProperty Name=\"OSVERSION\" Path=\"os.ps1\" /></TemplatePowerShellProperties>";
        Directory.CreateDirectory(Shared);
        Directory.CreateDirectory(User);
        File.WriteAllText(Path.Combine(Shared, "PowershellProperties.xml"), file);
        File.WriteAllText(Path.Combine(User, "PowershellProperties.xml"), file);
        var manager = new TemplateManager(Shared, User);

        manager.RemovePowerShellPropertyFromTemplate(manager.PowerShellProperties.Single());

        Assert.Empty(manager.PowerShellProperties);
    }

    [Fact]
    public void AddingATemplateOfALoadedName_IsRefused_AndKeepsItsSummary()
    {
        Directory.CreateDirectory(Path.Combine(User, "Corporate"));
        File.WriteAllText(Path.Combine(User, "Corporate", "SummaryInformation.xml"), "<TemplateSummaryInformation Author=\"Packaging Team\" ApplyOn=\"MSI\" />");
        var manager = new TemplateManager(Shared, User);

        Assert.ThrowsAny<AppRuntimeException>(() => manager.AddNewTemplate("Corporate"));
        Assert.ThrowsAny<AppRuntimeException>(() => new TemplateConfigManager(User).AddNewTemplate("Corporate"));

        Assert.Equal("Packaging Team", Assert.Single(manager.Templates).SummaryInformation.Author);
        Assert.Contains("Packaging Team", File.ReadAllText(Path.Combine(User, "Corporate", "SummaryInformation.xml")));
    }
}
