/*
 * A template is identified by its folder path, and its name and Binaries folder are derived from
 * that path. Each of its four data sections is read from its own XML file and stays null when that
 * file is absent.
 */
using System.IO;

namespace SelraTix.Templates
{
    public class Template
    {
        private readonly string _templatePath;

        /// <summary>
        /// The constructor is internal, so only this assembly creates templates. The path cannot
        /// change later, which is why a rename builds a new instance.
        /// </summary>
        internal Template(string templatePath)
        {
            _templatePath = templatePath;
        }

        public TemplateProperties Properties { get; set; }

        public TemplateRegistries Registries { get; set; }

        public TemplateCustomActions CustomActions { get; set; }

        public TemplateSummaryInformation SummaryInformation { get; set; }

        public string TemplatePath => _templatePath;

        /// <summary>
        /// The name is the last segment of the folder path; for example, ...\Templates\Base gives
        /// "Base". Lookups in the manager match this name exactly, case included.
        /// </summary>
        public string TemplateName => Path.GetFileName(_templatePath);

        public string BinariesPath => Path.Combine(_templatePath, "Binaries");
    }
}
