/*
 * Loads every template folder under a root directory into a static in-memory list at construction,
 * then edits those objects and writes each changed section back to its XML file. Each subfolder
 * becomes one TemplateConfig named after the folder, with up to four optional section files; a
 * missing file leaves that section null. PowerShell properties live in one file at the root and
 * are shared by all templates. The Add methods merge entries by a key field and then rewrite the
 * whole section file, while the Remove methods drop an entry by reference and rewrite it. Both
 * static properties are shared by every instance, and constructing a manager replaces the template
 * list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SelraTix.Commons;

namespace SelraTix.Templates
{
    public class TemplateConfigManager
    {
        #region Members

        public const string TemplateBinaryPath = "Binaries";

        public string TemplatePath { get; }
        /// <summary>
        /// Static, so every manager instance sees the same list; each constructor call replaces it,
        /// and the getters and edit methods work on whatever the latest constructor loaded.
        /// </summary>
        private static List<TemplateConfig> TemplateConfig { get; set; }
        /// <summary>
        /// Also static, but assigned only when the root file exists, so a manager built on a root
        /// without that file keeps whatever an earlier instance loaded, or null.
        /// </summary>
        private static TemplatePowerShellProperties PowerShellProperties { get; set; }

        #endregion

        #region Constructors

        public TemplateConfigManager(string templatePath)
        {
            TemplatePath = templatePath;

            TemplateConfig = new List<TemplateConfig>();

            // A missing root is created so the scan below finds zero templates instead of failing;
            // any failure to create it, of whatever type, becomes a TemplateException without the
            // inner exception.
            if (!Directory.Exists(TemplatePath))
            {
                try
                {
                    Directory.CreateDirectory(TemplatePath);
                }
                catch
                {
                    throw new TemplateException($"Cannot read {TemplatePath}.", "Cannot read Template folder.");
                }
            }

            try
            {
                // Only direct subfolders count as templates; nested folders are not scanned, and
                // root files other than the PowerShell file read below are ignored.
                foreach (var templateFolder in Directory.GetDirectories(TemplatePath))
                {
                    var tempTemplateConfig = new TemplateConfig();
                    // The template name is the folder's last path segment, e.g. root\Office gives
                    // Office, and it is the key the Add methods match on.
                    var templateName = new DirectoryInfo(templateFolder).Name;
                    tempTemplateConfig.TemplateName = templateName;

                    var propertiesSerializer = new XmlSerializer(typeof(TemplateProperties));
                    var propertiesFile = Path.Combine(templateFolder, "Properties.xml");
                    // Each of the four section files is optional; when one is absent its section
                    // stays null, which the Add methods handle by creating it and the Remove
                    // methods do not.
                    if (File.Exists(propertiesFile))
                    {
                        using (var fileStream = File.Open(propertiesFile, FileMode.Open, FileAccess.Read))
                        {
                            tempTemplateConfig.Properties = (TemplateProperties)propertiesSerializer.Deserialize(fileStream);
                        }
                    }

                    var registrySerializer = new XmlSerializer(typeof(TemplateRegistries));
                    var registryFile = Path.Combine(templateFolder, "Registries.xml");
                    if (File.Exists(registryFile))
                    {
                        using (var fileStream = File.Open(registryFile, FileMode.Open, FileAccess.Read))
                        {
                            tempTemplateConfig.Registries = (TemplateRegistries)registrySerializer.Deserialize(fileStream);
                        }
                    }

                    var customActionsSerializer = new XmlSerializer(typeof(TemplateCustomActions));
                    var customActionsFile = Path.Combine(templateFolder, "CustomActions.xml");
                    if (File.Exists(customActionsFile))
                    {
                        using (var fileStream = File.Open(customActionsFile, FileMode.Open, FileAccess.Read))
                        {
                            tempTemplateConfig.CustomActions = (TemplateCustomActions)customActionsSerializer.Deserialize(fileStream);
                        }
                    }

                    var summaryInformationSerializer = new XmlSerializer(typeof(TemplateSummaryInformation));
                    var summaryInformationFile = Path.Combine(templateFolder, "SummaryInformation.xml");
                    if (File.Exists(summaryInformationFile))
                    {
                        using (var fileStream = File.Open(summaryInformationFile, FileMode.Open, FileAccess.Read))
                        {
                            tempTemplateConfig.SummaryInformation = (TemplateSummaryInformation)
                                summaryInformationSerializer.Deserialize(fileStream);
                        }
                    }


                    TemplateConfig.Add(tempTemplateConfig);
                }

                var powerShellPropertiesSerializer = new XmlSerializer(typeof(TemplatePowerShellProperties));
                var powerShellPropertiesFile = Path.Combine(TemplatePath, "PowershellProperties.xml");
                if (File.Exists(powerShellPropertiesFile))
                {
                    using (var fileStream = File.Open(powerShellPropertiesFile, FileMode.Open, FileAccess.Read))
                    {
                        PowerShellProperties = (TemplatePowerShellProperties)powerShellPropertiesSerializer.Deserialize(fileStream);
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Only access denial is converted here; malformed XML surfaces as the serializer's
                // InvalidOperationException and other IO errors propagate unchanged, leaving the
                // templates added so far in the list.
                throw new TemplateException($"Cannot read {TemplatePath}.", "Cannot read Template folder.");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Merges by property Name: a match gets only its Value replaced, keeping its Action and
        /// ApplyOn, and otherwise the incoming object itself is appended. E.g. with stored {A=1}
        /// and input {A=2, B=3}, A becomes 2 and B is added; a name repeated in the input updates
        /// the entry added earlier. An unknown template name does nothing and writes no file, while
        /// a known one always rewrites Properties.xml, even for empty input.
        /// </summary>
        public void AddPropertiesToTemplate(IEnumerable<TemplateProperty> properties, string templateName)
        {
            var templateConfigToModify =
                TemplateConfig.FirstOrDefault(x => x.TemplateName.Equals(templateName));

            if (templateConfigToModify != null)
            {
                foreach (var property in properties)
                {
                    var propertyToModify = templateConfigToModify.Properties?.Properties
                        ?.FirstOrDefault(x => x.Name.Equals(property.Name));

                    if (propertyToModify != null)
                    {
                        propertyToModify.Value = property.Value;
                    }
                    else
                    {
                        // A template loaded without Properties.xml has a null section, so the
                        // section is created here on the first new property.
                        if (templateConfigToModify.Properties == null)
                        {
                            templateConfigToModify.Properties = new TemplateProperties();
                            templateConfigToModify.Properties.Properties = new List<TemplateProperty>();
                        }

                        templateConfigToModify.Properties.Properties.Add(property);
                    }
                }

                SerializeProperties(templateConfigToModify.TemplateName, templateConfigToModify);
            }
        }

        /// <summary>
        /// Same merge as for properties but keyed on the Registry attribute; a match has every
        /// other serialized field overwritten from the incoming entry, and Registries.xml is
        /// rewritten whenever the template exists.
        /// </summary>
        public void AddRegistriesToTemplate(IEnumerable<TemplateRegistry> registries, string templateName)
        {
            var templateConfigToModify =
                TemplateConfig.FirstOrDefault(x => x.TemplateName.Equals(templateName));

            if (templateConfigToModify != null)
            {
                foreach (var registry in registries)
                {
                    var registryToModify = templateConfigToModify.Registries?.Registries
                        ?.FirstOrDefault(x => x.Registry.Equals(registry.Registry));

                    if (registryToModify != null)
                    {
                        registryToModify.Root = registry.Root;
                        registryToModify.Key = registry.Key;
                        registryToModify.Name = registry.Name;
                        registryToModify.Value = registry.Value;
                        registryToModify.Component_ = registry.Component_;
                        registryToModify.Is64bit = registry.Is64bit;
                    }
                    else
                    {
                        if (templateConfigToModify.Registries == null)
                        {
                            templateConfigToModify.Registries = new TemplateRegistries();
                            templateConfigToModify.Registries.Registries = new List<TemplateRegistry>();
                        }

                        templateConfigToModify.Registries.Registries.Add(registry);
                    }
                }

                SerializeRegistries(templateName, templateConfigToModify);
            }
        }

        /// <summary>
        /// Keyed on Action; a match takes every other field, ExtendedType included, from the
        /// incoming entry, and CustomActions.xml is rewritten whenever the template exists.
        /// </summary>
        public void AddCustomActionsToTemplate(IEnumerable<TemplateCustomAction> actions, string templateName)
        {
            var templateConfigToModify =
                TemplateConfig.FirstOrDefault(x => x.TemplateName.Equals(templateName));

            if (templateConfigToModify != null)
            {
                foreach (var action in actions)
                {
                    var actionToModify = templateConfigToModify.CustomActions?.CustomActions
                        ?.FirstOrDefault(x => x.Action.Equals(action.Action));

                    if (actionToModify != null)
                    {
                        actionToModify.Type = action.Type;
                        actionToModify.Source = action.Source;
                        actionToModify.Target = action.Target;
                        actionToModify.ExtendedType = action.ExtendedType;
                        actionToModify.SequenceNumber = action.SequenceNumber;
                        actionToModify.SequenceCondition = action.SequenceCondition;
                    }
                    else
                    {
                        if (templateConfigToModify.CustomActions == null)
                        {
                            templateConfigToModify.CustomActions = new TemplateCustomActions();
                            templateConfigToModify.CustomActions.CustomActions = new List<TemplateCustomAction>();
                        }

                        templateConfigToModify.CustomActions.CustomActions.Add(action);
                    }
                }

                SerializeCustomActions(templateName, templateConfigToModify);
            }
        }

        /// <summary>
        /// Unlike the other Add methods, this refuses a duplicate Name with AppRuntimeException
        /// instead of updating it, and it writes the shared root-level file rather than a template
        /// folder.
        /// </summary>
        public void AddPowerShellPropertiesToTemplate(TemplatePowerShellProperty property)
        {
            if (PowerShellProperties?.PowerShellProperties?.FirstOrDefault(x => x.Name.Equals(property.Name)) != null)
            {
                throw new AppRuntimeException($"{property.Name} name already exists in template");
            }

            // Covers both a missing file and a file that loaded with no entries; in the second
            // case the loaded container is replaced by a fresh one.
            if (PowerShellProperties?.PowerShellProperties == null)
            {
                PowerShellProperties = new TemplatePowerShellProperties();
                PowerShellProperties.PowerShellProperties = new List<TemplatePowerShellProperty>();
            }

            PowerShellProperties.PowerShellProperties.Add(property);
            SerializePowerShellProperties(PowerShellProperties);
        }

        /// <summary>
        /// Drops the object from memory by reference only; the folder and its files stay, so the
        /// next constructor loads the template again.
        /// </summary>
        public void RemoveTemplateConfig(TemplateConfig template)
        {
            TemplateConfig.Remove(template);
        }

        public TemplatePowerShellProperties GetTemplatePowerShellProperties()
        {
            return PowerShellProperties;
        }

        public IReadOnlyList<TemplateConfig> GetTemplateConfigs()
        {
            // The wrapper is live: templates added or removed later show through it, though
            // callers cannot change the list through it.
            return TemplateConfig.AsReadOnly();
        }

        /// <summary>
        /// Creates the folder if needed and writes a SummaryInformation.xml with ApplyOn "MSI &amp;
        /// MST", so the template has at least one file on disk. A name already loaded is refused.
        /// </summary>
        public void AddNewTemplate(string newTemplateName)
        {
            // Only loaded names are checked; a folder that exists on disk but is not in the list
            // is reused below rather than refused.
            if (TemplateConfig.Any(x => x.TemplateName.Equals(newTemplateName)))
            {
                throw new AppRuntimeException($"{newTemplateName} template already exists");
            }

            var newTemplateCustomFolder = Path.Combine(TemplatePath, newTemplateName);

            if (!Directory.Exists(newTemplateCustomFolder))
            {
                try
                {
                    Directory.CreateDirectory(newTemplateCustomFolder);
                }
                catch (UnauthorizedAccessException)
                {
                    // Only access denial is mapped, with an empty short message; other errors from
                    // creating the folder propagate as they are.
                    throw new TemplateException($"Cannot create \"{newTemplateCustomFolder}\"", string.Empty);
                }
            }

            var templateConfig = new TemplateConfig();
            templateConfig.SummaryInformation = new TemplateSummaryInformation();
            templateConfig.SummaryInformation.ApplyOn = "MSI & MST";
            templateConfig.TemplateName = newTemplateName;
            // The file is written before the in-memory add, so a write failure leaves the folder
            // on disk but the template unregistered until the next load.
            SaveSummaryInformation(templateConfig);
            TemplateConfig.Add(templateConfig);
        }

        /// <summary>
        /// Removes by reference, so the entry must be the same object held in this config, and a
        /// null CustomActions section throws. The file is rewritten even when nothing was removed.
        /// </summary>
        public void RemoveCustomActionFromTemplate(TemplateCustomAction customAction, TemplateConfig templateConfig)
        {
            templateConfig.CustomActions.CustomActions.Remove(customAction);
            SerializeCustomActions(templateConfig.TemplateName, templateConfig);
        }

        /// <summary>
        /// Same contract as custom action removal: the entry is matched by reference, the section
        /// must exist, and Registries.xml is always rewritten.
        /// </summary>
        public void RemoveRegistryFromTemplate(TemplateRegistry registry, TemplateConfig templateConfig)
        {
            templateConfig.Registries.Registries.Remove(registry);
            SerializeRegistries(templateConfig.TemplateName, templateConfig);
        }

        /// <summary>
        /// Same contract again: matched by reference, the Properties section must be non-null, and
        /// Properties.xml is always rewritten.
        /// </summary>
        public void RemovePropertyFromTemplate(TemplateProperty property, TemplateConfig templateConfig)
        {
            templateConfig.Properties.Properties.Remove(property);
            SerializeProperties(templateConfig.TemplateName, templateConfig);
        }

        /// <summary>
        /// Requires PowerShellProperties to have been loaded or created earlier, otherwise it
        /// throws on null.
        /// </summary>
        public void RemovePowerShellPropertyFromTemplate(TemplatePowerShellProperty property)
        {
            PowerShellProperties.PowerShellProperties.Remove(property);
            SerializePowerShellProperties(PowerShellProperties);
        }

        /// <summary>
        /// FileMode.Create creates or truncates the file, so the whole section is replaced by the
        /// current in-memory list, and the template folder must already exist. Only access denial
        /// becomes AppRuntimeException; the other writers below follow the same pattern.
        /// </summary>
        private void SerializeCustomActions(string templateName, TemplateConfig templateConfig)
        {
            var customActionsSerializer = new XmlSerializer(typeof(TemplateCustomActions));
            var customActionsFile = Path.Combine(TemplatePath, templateName, "CustomActions.xml");

            try
            {
                using (var writer = File.Open(customActionsFile, FileMode.Create))
                {
                    customActionsSerializer.Serialize(writer, templateConfig.CustomActions);
                }
            }
            catch (UnauthorizedAccessException)
            {
                throw new AppRuntimeException($"Cannot write to {customActionsFile}.");
            }
        }

        private void SerializeRegistries(string templateName, TemplateConfig templateConfig)
        {
            var registrySerializer = new XmlSerializer(typeof(TemplateRegistries));
            var registryFile = Path.Combine(TemplatePath, templateName, "Registries.xml");

            try
            {
                using (var writer = File.Open(registryFile, FileMode.Create))
                {
                    registrySerializer.Serialize(writer, templateConfig.Registries);
                }
            }
            catch (UnauthorizedAccessException)
            {
                throw new AppRuntimeException($"Cannot write to {registryFile}.");
            }
        }

        private void SerializeProperties(string templateName, TemplateConfig templateConfig)
        {
            var propertiesSerializer = new XmlSerializer(typeof(TemplateProperties));
            var propertiesFile = Path.Combine(TemplatePath, templateName, "Properties.xml");

            try
            {
                using (var writer = File.Open(propertiesFile, FileMode.Create))
                {
                    propertiesSerializer.Serialize(writer, templateConfig.Properties);
                }
            }
            catch (UnauthorizedAccessException)
            {
                throw new AppRuntimeException($"Cannot write to {propertiesFile}.");
            }
        }

        /// <summary>
        /// The path is the root folder, not a template folder, because these entries are shared by
        /// all templates.
        /// </summary>
        private void SerializePowerShellProperties(TemplatePowerShellProperties properties)
        {
            var propertiesSerializer = new XmlSerializer(typeof(TemplatePowerShellProperties));
            var propertiesFile = Path.Combine(TemplatePath, "PowerShellProperties.xml");

            try
            {
                using (var writer = File.Open(propertiesFile, FileMode.Create))
                {
                    propertiesSerializer.Serialize(writer, properties);
                }
            }
            catch (UnauthorizedAccessException)
            {
                throw new AppRuntimeException($"Cannot write to {propertiesFile}.");
            }
        }

        /// <summary>
        /// Public counterpart of the private writers, letting a caller persist an edited
        /// SummaryInformation section; AddNewTemplate uses it to create a template's first file.
        /// </summary>
        public void SaveSummaryInformation(TemplateConfig templateConfig)
        {
            var summaryInformationSerializer = new XmlSerializer(typeof(TemplateSummaryInformation));
            var summaryInformationFile = Path.Combine(TemplatePath, templateConfig.TemplateName, "SummaryInformation.xml");

            try
            {
                using (var writer = File.Open(summaryInformationFile, FileMode.Create))
                {
                    summaryInformationSerializer.Serialize(writer, templateConfig.SummaryInformation);
                }
            }
            catch (UnauthorizedAccessException)
            {
                throw new AppRuntimeException($"Cannot write to {summaryInformationFile}.");
            }
        }

        #endregion
    }
}
