/*
 * Loads templates from two folder roots, a common one and a user one, and lets a user template
 * override a common template with the same folder name. Each template's properties, registries,
 * custom actions and summary information are held in memory and written back to per-template XML
 * files after every change. PowerShell properties live in one file per root and are merged by
 * name, with the user copy winning. Add and remove methods change the in-memory lists first and
 * then rewrite the whole affected file. Removals roll the list back if the write fails.
 */
using SelraTix.Commons;
using SelraTix.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    public class TemplateManager
    {
        /// <summary>
        /// The two roots are read in this order, so entries from the user root override same-named
        /// common ones.
        /// </summary>
        private readonly string _commonAppDataPath;
        private readonly string _userPath;
        /// <summary>
        /// The serializers are built once and reused. They must exist before the template and
        /// PowerShell reads in the constructor, which depend on them.
        /// </summary>
        private readonly XmlSerializer _propertySerializer;
        private readonly XmlSerializer _registrySerializer;
        private readonly XmlSerializer _customActionSerializer;
        private readonly XmlSerializer _summaryInformationSerializer;
        private readonly XmlSerializer _powerShellPropertySerializer;
        /// <summary>
        /// This is the merged, live list that rename, remove and add all change in place.
        /// </summary>
        private readonly List<Template> _templates;
        /// <summary>
        /// After construction these two fields and their lists are never null, because the read
        /// method substitutes empty ones.
        /// </summary>
        private readonly TemplatePowerShellProperties _commonAppDataPshProperties;
        private readonly TemplatePowerShellProperties _userPathPshProperties;

        public TemplateManager(string appPath, string userPath)
        {
            _commonAppDataPath = appPath;
            _userPath = userPath;
            _propertySerializer = new XmlSerializer(typeof(TemplateProperties));
            _registrySerializer = new XmlSerializer(typeof(TemplateRegistries));
            _customActionSerializer = new XmlSerializer(typeof(TemplateCustomActions));
            _summaryInformationSerializer = new XmlSerializer(typeof(TemplateSummaryInformation));
            _powerShellPropertySerializer = new XmlSerializer(typeof(TemplatePowerShellProperties));
            _templates = ReadTemplates();
            _commonAppDataPshProperties = ReadPowershellProperties(_commonAppDataPath);
            _userPathPshProperties = ReadPowershellProperties(_userPath);
        }

        /// <summary>
        /// Returns a read-only view over the live list, so later adds and removes show through it.
        /// </summary>
        public IReadOnlyCollection<Template> Templates => _templates.AsReadOnly();

        /// <summary>
        /// Common entries come first and user entries second. Grouping keeps the first-seen order
        /// of names and takes the last member of each group, so the user copy wins. For example,
        /// common {A, B} and user {B, C} give A, user B, C.
        /// </summary>
        public IReadOnlyCollection<TemplatePowerShellProperty> PowerShellProperties =>
            _commonAppDataPshProperties.PowerShellProperties.Concat(_userPathPshProperties.PowerShellProperties)
                .GroupBy(psh => psh.Name)
                .Select(group => group.Last())
                .AsReadOnly();

        /// <summary>
        /// Inserts or updates properties by name and then rewrites Properties.xml. An unknown
        /// template name is silently ignored. If the input holds two entries named "A" with values
        /// 1 and 2, the first is added and the second updates it, leaving one "A" with value 2.
        /// </summary>
        public void AddPropertiesToTemplate(IEnumerable<TemplateProperty> properties, string templateName)
        {
            var template = _templates.FirstOrDefault(x => x.TemplateName.Equals(templateName));
            if (template == null)
            {
                return;
            }

            foreach (var property in properties)
            {
                var existingProperty =
                    template.Properties?.Properties?.FirstOrDefault(x => x.Name.Equals(property.Name));
                if (existingProperty != null)
                {
                    // Only Value is replaced; the existing entry keeps its Action and ApplyOn.
                    existingProperty.Value = property.Value;
                }
                else
                {
                    // The container is created on first use, because a template without
                    // Properties.xml loads with a null Properties.
                    if (template.Properties == null)
                    {
                        template.Properties = new TemplateProperties();
                        template.Properties.Properties = new List<TemplateProperty>();
                    }

                    // The caller's own instance is stored, so later changes to it also change the
                    // template's data.
                    template.Properties.Properties.Add(property);
                }
            }

            // The whole section is written once after the loop, not once per item.
            SerializeProperties(template);
        }

        /// <summary>
        /// Works like the property version, but entries are keyed by their Registry attribute, and
        /// a match has every other field overwritten.
        /// </summary>
        public void AddRegistriesToTemplate(IEnumerable<TemplateRegistry> registries, string templateName)
        {
            var template = _templates.FirstOrDefault(x => x.TemplateName.Equals(templateName));
            if (template == null)
            {
                return;
            }

            foreach (var registry in registries)
            {
                var existingRegistry =
                    template.Registries?.Registries?.FirstOrDefault(x => x.Registry.Equals(registry.Registry));
                if (existingRegistry != null)
                {
                    existingRegistry.Root = registry.Root;
                    existingRegistry.Key = registry.Key;
                    existingRegistry.Name = registry.Name;
                    existingRegistry.Value = registry.Value;
                    existingRegistry.Component_ = registry.Component_;
                    existingRegistry.Is64bit = registry.Is64bit;
                }
                else
                {
                    if (template.Registries == null)
                    {
                        template.Registries = new TemplateRegistries();
                        template.Registries.Registries = new List<TemplateRegistry>();
                    }

                    template.Registries.Registries.Add(registry);
                }
            }

            SerializeRegistries(template);
        }

        /// <summary>
        /// Entries are keyed by Action; on a match every other field, including the nullable
        /// extended type, is replaced.
        /// </summary>
        public void AddCustomActionsToTemplate(IEnumerable<TemplateCustomAction> actions, string templateName)
        {
            var template = _templates.FirstOrDefault(x => x.TemplateName.Equals(templateName));
            if (template == null)
            {
                return;
            }

            foreach (var action in actions)
            {
                var existingAction =
                    template.CustomActions?.CustomActions?.FirstOrDefault(x => x.Action.Equals(action.Action));
                if (existingAction != null)
                {
                    existingAction.Type = action.Type;
                    existingAction.Source = action.Source;
                    existingAction.Target = action.Target;
                    existingAction.ExtendedType = action.ExtendedType;
                    existingAction.SequenceNumber = action.SequenceNumber;
                    existingAction.SequenceCondition = action.SequenceCondition;
                }
                else
                {
                    if (template.CustomActions == null)
                    {
                        template.CustomActions = new TemplateCustomActions();
                        template.CustomActions.CustomActions = new List<TemplateCustomAction>();
                    }

                    template.CustomActions.CustomActions.Add(action);
                }
            }

            SerializeCustomActions(template);
        }

        /// <summary>
        /// Writes each file into the template's Binaries folder and replaces any file of the same
        /// name. No XML file or in-memory section changes.
        /// </summary>
        public void AddCustomActionBinariesToTemplate(IEnumerable<BinaryFile> binaryFiles, string templateName)
        {
            var template = _templates.FirstOrDefault(x => x.TemplateName.Equals(templateName));
            if (template == null)
            {
                return;
            }

            if (!Directory.Exists(template.BinariesPath))
            {
                Directory.CreateDirectory(template.BinariesPath);
            }

            foreach (var file in binaryFiles)
            {
                File.WriteAllBytes(Path.Combine(template.BinariesPath, file.Name), file.Data);
            }
        }

        /// <summary>
        /// The new name is checked only against loaded templates. The folder is then moved, and a
        /// new instance with the new path replaces the old one at the same position in the list.
        /// </summary>
        public Template RenameTemplate(Template template, string newTemplateName)
        {
            if (_templates.Any(t => t.TemplateName.Equals(newTemplateName)))
            {
                throw new TemplateException("Template with this name already exists.");
            }

            // The renamed folder stays under the same parent, so a common template remains in the
            // common root.
            var newPath = Path.Combine(Path.GetDirectoryName(template.TemplatePath), newTemplateName);
            Directory.Move(template.TemplatePath, newPath);
            var newTemplate = CloneTemplate(template, newPath);
            // The template must be an instance held in Templates, because its index is used to
            // replace it.
            var index = _templates.IndexOf(template);
            _templates[index] = newTemplate;

            return newTemplate;
        }

        /// <summary>
        /// Deletes the folder and everything in it, then drops the template from the list. Removing
        /// a template that is not in the list only deletes its folder.
        /// </summary>
        public void RemoveTemplate(Template template)
        {
            if (Directory.Exists(template.TemplatePath))
            {
                Directory.Delete(template.TemplatePath, true);
            }

            _templates.Remove(template);
        }

        /// <summary>
        /// New templates always go under the user path; the name of a loaded template is rejected,
        /// and an existing folder is reused.
        /// </summary>
        public void AddNewTemplate(string newTemplateName)
        {
            if (_templates.Any(t => t.TemplateName.Equals(newTemplateName)))
            {
                throw new TemplateException("Template with this name already exists.");
            }

            // Combines the user root with the new name to form the folder path; for example, a
            // user root of ...\User and "Base" give ...\User\Base.
            var path = Path.Combine(_userPath, newTemplateName);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            var template = new Template(path);
            template.SummaryInformation = new TemplateSummaryInformation();
            // A new template starts with summary information applying to both MSI and MST.
            template.SummaryInformation.ApplyOn = "MSI & MST";
            // The file is written before the template is added to the list, so a failed write
            // leaves the list unchanged.
            SaveSummaryInformation(template);

            _templates.Add(template);
        }

        public void RemovePropertyFromTemplate(TemplateProperty property, Template template)
        {
            // Throws if the template has no Properties, since the list is used without a null
            // check.
            RemoveAndSerializeWithRecovery(template.Properties.Properties, property,
                () => { SerializeProperties(template); });
        }

        /// <summary>
        /// As with properties, this needs a loaded Registries section, because the list is used
        /// without a null check.
        /// </summary>
        public void RemoveRegistryFromTemplate(TemplateRegistry registry, Template template)
        {
            RemoveAndSerializeWithRecovery(template.Registries.Registries, registry,
                () => { SerializeRegistries(template); });
        }

        public void RemoveCustomActionFromTemplate(TemplateCustomAction customAction, Template template)
        {
            RemoveAndSerializeWithRecovery(template.CustomActions.CustomActions, customAction,
                () => { SerializeCustomActions(template); });
        }

        public void SaveSummaryInformation(Template template)
        {
            var serializePath = Path.Combine(template.TemplatePath, "SummaryInformation.xml");
            SerializeToXml(serializePath, template.SummaryInformation, _summaryInformationSerializer);
        }

        /// <summary>
        /// The name is checked against the merged view of both roots, but new properties are always
        /// added to the user file. The comparison is case-sensitive.
        /// </summary>
        public void AddPowerShellPropertiesToTemplate(TemplatePowerShellProperty property)
        {
            if (PowerShellProperties.Any(x => x.Name.Equals(property.Name)))
            {
                throw new TemplateException($"PowerShell property with \"{property.Name}\" name already exists in template.");
            }

            _userPathPshProperties.PowerShellProperties.Add(property);
            SerializePowerShellProperties(_userPathPshProperties, _userPath);
        }

        public void RemovePowerShellPropertyFromTemplate(TemplatePowerShellProperty property)
        {
            // The property is removed from both files; a name with copies in each needs both gone,
            // or the other copy would reappear in the merged view. The merged view hands out the
            // user copy, so the shared copy is found by name.
            RemoveAndSerializeWithRecovery(_userPathPshProperties.PowerShellProperties, property,
                () => { SerializePowerShellProperties(_userPathPshProperties, _userPath); });
            RemoveAndSerializeWithRecovery(_commonAppDataPshProperties.PowerShellProperties,
                _commonAppDataPshProperties.PowerShellProperties.FirstOrDefault(x => x.Name.Equals(property.Name)),
                () => { SerializePowerShellProperties(_commonAppDataPshProperties, _commonAppDataPath); });
        }

        /// <summary>
        /// Removes an item and persists the change; if persisting throws, the item is put back at
        /// its old index and the exception is rethrown. This keeps memory matching what the caller
        /// believes was saved.
        /// </summary>
        private void RemoveAndSerializeWithRecovery<T>(List<T> collection, T itemToRemove, Action serializeAction)
        {
            // These element types do not override Equals, so the item must be the very instance in
            // the list. A null or unmatched item returns -1, and nothing is written.
            var index = collection.IndexOf(itemToRemove);
            if (index == -1)
            {
                return;
            }

            try
            {
                collection.RemoveAt(index);
                serializeAction();
            }
            catch
            {
                collection.Insert(index, itemToRemove);
                throw;
            }
        }

        /// <summary>
        /// The new template shares the source's section objects rather than copying them, so both
        /// instances see the same data.
        /// </summary>
        private Template CloneTemplate(Template source, string newTemplatePath)
        {
            var template = new Template(newTemplatePath)
            {
                Properties = source.Properties,
                Registries = source.Registries,
                CustomActions = source.CustomActions,
                SummaryInformation = source.SummaryInformation
            };

            return template;
        }

        private void SerializeCustomActions(Template template)
        {
            var serializePath = Path.Combine(template.TemplatePath, "CustomActions.xml");
            SerializeToXml(serializePath, template.CustomActions, _customActionSerializer);
        }

        private void SerializeRegistries(Template template)
        {
            var serializePath = Path.Combine(template.TemplatePath, "Registries.xml");
            SerializeToXml(serializePath, template.Registries, _registrySerializer);
        }

        private void SerializeProperties(Template template)
        {
            var serializePath = Path.Combine(template.TemplatePath, "Properties.xml");
            SerializeToXml(serializePath, template.Properties, _propertySerializer);
        }

        private void SerializePowerShellProperties(TemplatePowerShellProperties properties, string path)
        {
            var serializePath = Path.Combine(path, "PowerShellProperties.xml");
            SerializeToXml(serializePath, properties, _powerShellPropertySerializer);
        }

        /// <summary>
        /// Creates the target folder if needed, then writes the whole object. FileMode.Create
        /// truncates an existing file, so the file always holds just the latest state.
        /// </summary>
        private void SerializeToXml<T>(string serializeTo, T data, XmlSerializer serializer)
        {
            var serializeToDirectory = Path.GetDirectoryName(serializeTo);
            if (!Directory.Exists(serializeToDirectory))
            {
                Directory.CreateDirectory(serializeToDirectory);
            }

            using (var stream = File.Open(serializeTo, FileMode.Create))
            {
                serializer.Serialize(stream, data);
            }
        }

        /// <summary>
        /// Example: common {Base, Web} and user {Web} give Base and the user's Web, in that order.
        /// </summary>
        private List<Template> ReadTemplates()
        {
            var commonAppDataTemplates = ReadTemplates(_commonAppDataPath);
            var userTemplates = ReadTemplates(_userPath);

            return commonAppDataTemplates
                .Concat(userTemplates)
                .GroupBy(template => template.TemplateName)
                .Select(group => group.Last())
                .ToList();
        }

        /// <summary>
        /// Each subdirectory of the root becomes a template, even if it holds none of the XML
        /// files. Each of the four files is optional, and a missing file leaves its section null.
        /// </summary>
        private List<Template> ReadTemplates(string path)
        {
            var templates = new List<Template>();
            try
            {
                // A missing root is not an error and simply contributes no templates.
                if (!Directory.Exists(path))
                {
                    return new List<Template>();
                }

                var templatePaths = Directory.GetDirectories(path);
                foreach (var templatePath in templatePaths)
                {
                    var template = new Template(templatePath);

                    var propertiesPath = Path.Combine(templatePath, "Properties.xml");
                    if (File.Exists(propertiesPath))
                    {
                        using (var stream = File.Open(propertiesPath, FileMode.Open, FileAccess.Read))
                        {
                            template.Properties = (TemplateProperties)_propertySerializer.Deserialize(stream);
                        }
                    }

                    var registryPath = Path.Combine(templatePath, "Registries.xml");
                    if (File.Exists(registryPath))
                    {
                        using (var stream = File.Open(registryPath, FileMode.Open, FileAccess.Read))
                        {
                            template.Registries = (TemplateRegistries)_registrySerializer.Deserialize(stream);
                        }
                    }

                    var customActionPath = Path.Combine(templatePath, "CustomActions.xml");
                    if (File.Exists(customActionPath))
                    {
                        using (var stream = File.Open(customActionPath, FileMode.Open, FileAccess.Read))
                        {
                            template.CustomActions = (TemplateCustomActions)_customActionSerializer.Deserialize(stream);
                        }
                    }

                    var summaryInformationPath = Path.Combine(templatePath, "SummaryInformation.xml");
                    if (File.Exists(summaryInformationPath))
                    {
                        using (var stream = File.Open(summaryInformationPath, FileMode.Open, FileAccess.Read))
                        {
                            template.SummaryInformation =
                                (TemplateSummaryInformation)_summaryInformationSerializer.Deserialize(stream);
                        }
                    }

                    templates.Add(template);
                }
            }
            catch (Exception e)
            {
                // Any failure, such as malformed XML in one folder, is logged and returns the
                // templates read so far. Folders after the failing one are skipped.
                Logger.Error($"Failed to read templates from {path}", e);
            }

            return templates;
        }

        /// <summary>
        /// Returns an instance whose list is never null, even when the file is missing or fails to
        /// parse; failures are logged.
        /// </summary>
        private TemplatePowerShellProperties ReadPowershellProperties(string path)
        {
            TemplatePowerShellProperties elements = null;
            try
            {
                var pshPropertiesPath = Path.Combine(path, "PowershellProperties.xml");
                if (File.Exists(pshPropertiesPath))
                {
                    using (var stream = File.Open(pshPropertiesPath, FileMode.Open, FileAccess.Read))
                    {
                        elements = (TemplatePowerShellProperties)_powerShellPropertySerializer.Deserialize(stream);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"Failed to read Powershell properties from {path}", e);
            }

            // A missing or unreadable file yields an empty list, so callers can add to the list
            // without null checks.
            if (elements == null)
            {
                elements = new TemplatePowerShellProperties();
            }

            if (elements.PowerShellProperties == null)
            {
                elements.PowerShellProperties = new List<TemplatePowerShellProperty>();
            }

            return elements;
        }
    }
}
