/*
 * Holds a template's name, path and two flags. The copy constructor copies all four, so a copy's
 * flags can change independently.
 */
namespace MasterWrapper.Templates;

public class Template
{
    public Template() { }
    public Template(Template self)
    {
        Name = self.Name;
        Path = self.Path;
        Default = self.Default;
        AppTemplate = self.AppTemplate;
    }

    public string? Name { get; set; }
    public string? Path { get; set; }
    public bool Default { get; set; } = false;
    public bool AppTemplate { get; set; } = false;
}
