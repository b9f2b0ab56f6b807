using MasterWrapper.Templates;
using Xunit;

namespace SelraTix.Tests.MasterWrapper;

/// <summary>
/// The template list of the PSADT wrapper: the application's templates (mw_templates.config beside the program)
/// merged into the user's own list (%AppData%\SelraTix\mw_templates.config, here under XDG_CONFIG_HOME).
/// </summary>
public class TemplatesSettingsTests : IDisposable
{
    private readonly string _previousConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly string _appData = Directory.CreateTempSubdirectory("mw-templates-").FullName;

    public TemplatesSettingsTests() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _previousConfigHome);
        Directory.Delete(_appData, true);
    }

    [Fact]
    public void AddedTemplateAndChangedDefault_AreReadBackAfterARestart()
    {
        var settings = new TemplatesSettings();
        settings.Templates.Single(template => template.Default).Default = false;
        settings.Templates.Add(new Template { Name = "Corporate", Path = "/templates/corporate", Default = true });
        settings.Save(true, false);

        var templates = new TemplatesSettings().Templates;

        Assert.Equal(new[] { "Standard V4 PSADT Template", "Standard V3 PSADT Template", "Corporate" }, templates.Select(template => template.Name));
        Assert.Equal("Corporate", templates.Single(template => template.Default).Name);
        Assert.Equal(new[] { true, true, false }, templates.Select(template => template.AppTemplate));
    }
}
