using SelraTix.Commons;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MasterWrapper.Templates;

public class TemplatesSettings() : SelraTix.Commons.Config.AppSettingsConfig(
    null,
    "mw_templates.config",
    @"%AppData%\SelraTix\mw_templates.config",
    [typeof(List<Template>)])
{
    public List<Template> Templates
    {
        get
        {
            // The user's stored list is created and saved empty when none exists yet.
            List<Template>? returnValue = base.Get<List<Template>>(nameof(this.Templates));
            if (returnValue == null)
            {
                returnValue = [];
                base.Set(nameof(Templates), returnValue);
            }

            // Remove templates that no longer exist
            for (var i = returnValue.Count - 1; i >= 0; i--)
            {
                var template = returnValue[i];

                // Hardcoded check for PSADT V3
                if ("Standard V3 PSADT Template".Equals(template.Name) && Path.Combine("Toolkit", "v3").Equals(template.Path))
                {
                    var toolkitPath = template.Path;
                    if (toolkitPath.IsEmpty())
                    {
                        returnValue.RemoveAt(i);
                        continue;
                    }
                    if (!Path.IsPathRooted(toolkitPath)) // For non-absolute paths, combine them with the application directory
                    {
                        toolkitPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, toolkitPath);
                    }
                    if (!Directory.Exists(toolkitPath))
                    {
                        returnValue.RemoveAt(i);
                        continue;
                    }
                }
            }

            // Read before app templates are inserted so an inserted app default cannot turn off
            // the user's own default.
            var defaultTemplateExists = returnValue.Any((template) => template.Default);

            // Ensure that all default templates from the config directory are present and add if necessary
            foreach (var appTemplate in base.Get<List<Template>>(nameof(this.Templates), useApp: true)!)
            {
                // Verify if the app template already exists in the user templates
                var matchingTemplate = returnValue
                    .Where((template) => string.Equals(appTemplate.Name, template.Name))
                    .FirstOrDefault((template) => string.Equals(appTemplate.Path, template.Path));

                if (matchingTemplate is not null)
                {
                    // We found it so make sure it's flagged as an application template
                    matchingTemplate.AppTemplate = true;
                    continue;
                }

                // Otherwise we need to insert the template into user templates
                var insertedTemplate = new Template(appTemplate);
                if (defaultTemplateExists)
                {
                    // Only one Default template is possible
                    insertedTemplate.Default = false;
                }

                returnValue.Add(insertedTemplate);
            }

            return returnValue;
        }
        set => base.Set(nameof(this.Templates), value);
    }
}
