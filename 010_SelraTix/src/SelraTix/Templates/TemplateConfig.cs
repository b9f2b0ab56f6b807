/*
 * Holds one template's four optional XML sections together with its folder name, which identifies
 * the template.
 */
namespace SelraTix.Templates
{
    public class TemplateConfig
    {
        public TemplateProperties Properties { get; set; }
        public TemplateRegistries Registries { get; set; }
        public TemplateCustomActions CustomActions { get; set; }
        public TemplateSummaryInformation SummaryInformation { get; set; }
        public string TemplateName { get; set; }
    }
}
