/*
 * Writes a template's settings into the database returned by MsiDatabaseManager.GetDatabase(), in
 * a fixed order: Property rows, Registry rows with their owning Component rows, CustomAction rows
 * with their InstallExecuteSequence entries and Binary streams, then summary information. Most
 * text values pass through ReplaceProperty, which swaps bracketed tokens for a Property table
 * value or for the single output of a PowerShell script listed in the template's PowerShell
 * properties. ApplyProperties commits its rows before the later steps run, so registry, custom
 * action and summary values can refer to properties that the same template adds.
 * TemplateSummaryInformation is the XML-bound shape of the summary section.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.Templates
{
    public class TemplateService
    {
        /// <summary>
        /// Matches one bracketed token with no closing bracket inside it, so "[PROPERTY_A]\[B]"
        /// yields "[PROPERTY_A]" and "[B]" as separate matches.
        /// </summary>
        private const string BetweenBracketsRegex = @"\[([^]]*)\]";
        /// <summary>
        /// Marker a summary text field may hold to clear that field. ValueShouldBeDeleted
        /// lowercases the value first, so "&lt;DELETE&gt;" also matches.
        /// </summary>
        private const string DeleteConstant = "<delete>";
        /// <summary>
        /// Limit on how long GetPowerShellScriptValue waits for a script, checked every 100 ms. The
        /// timeout message says 60 seconds, so both must change together.
        /// </summary>
        private static readonly TimeSpan Timeout = new TimeSpan(0, 0, 60);
        /// <summary>
        /// Candidate values that MatchAttribute tests against a custom action's Type, from largest
        /// to smallest. The first one whose bits are all set in Type decides whether a Binary
        /// stream is loaded.
        /// </summary>
        private static readonly IReadOnlyCollection<int> AllCATypes = new ReadOnlyCollection<int>(new List<int>() { 6, 22, 38, 54, 2, 18, 34, 50, 5, 21, 37, 53, 1, 17, 19, 35, 51 });
        /// <summary>
        /// Component attribute flags. ApplyRegistries keeps only those that carry the 256 bit,
        /// which it reads as marking a 64-bit component.
        /// </summary>
        private static readonly IReadOnlyCollection<int> ComponentAttributes = new ReadOnlyCollection<int>(new List<int>() { 8, 16, 64, 128, 256, 512, 1024, 2048 });

        /// <summary>
        /// The first three steps do nothing when their template section is null. The summary step
        /// reads template.SummaryInformation without a null check, so that section must be present.
        /// </summary>
        public void ApplyTemplate(TemplateConfig template)
        {
            ApplyProperties(template);
            ApplyRegistries(template);
            ApplyCustomActions(template);
            ApplySummaryInformation(template);
        }

        private void ApplyProperties(TemplateConfig template)
        {
            var templateProperties = template.Properties;
            if (templateProperties != null)
            {
                var propertyTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Property");
                // New rows and deletions are batched and applied only after the loop, so lookups
                // inside the loop see just the rows that existed before it.
                List<MsiDataRow> addRows = new List<MsiDataRow>();
                List<MsiDataRow> deleteRows = new List<MsiDataRow>();
                foreach (TemplateProperty tempProperty in templateProperties.Properties)
                {
                    // The lookup uses the template name as written. A created row stores the name
                    // after ReplaceProperty, so a name holding a bracketed token is matched
                    // unexpanded.
                    MsiDataRow row = propertyTable.FindRows().Where("Property", tempProperty.Name).GetSingleResult();
                    bool ignore = false;
                    // ApplyOn is compared case-insensitively. "msi" skips the entry when the open
                    // database is a transform, "mst" skips it when it is not, and any other value
                    // applies it to both. ApplyOn and Action must be non-null, since ToLower is
                    // called on them.
                    switch (tempProperty.ApplyOn.ToLower())
                    {
                        case "msi":
                            ignore = MsiDatabaseManager.GetDatabase().IsTransform;
                            break;
                        case "mst":
                            ignore = !MsiDatabaseManager.GetDatabase().IsTransform;
                            break;
                    }

                    // An "add" entry inserts a missing property or overwrites the value of an
                    // existing one. An unrecognised action leaves the table untouched.
                    if (tempProperty.Action.ToLower() == "add" && !ignore)
                    {
                        if (row == null)
                        {
                            row = propertyTable.CreateRow();
                            row["Property"].Value = ReplaceProperty(tempProperty.Name);
                            row["Value"].Value = ReplaceProperty(tempProperty.Value);
                            addRows.Add(row);
                        }
                        else
                        {
                            row["Value"].Value = ReplaceProperty(tempProperty.Value);
                        }
                    }
                    else if (tempProperty.Action.ToLower() == "remove" && !ignore)
                    {
                        // Removing an absent property does nothing. A found row is queued here and
                        // deleted after the loop.
                        if (row != null)
                        {
                            row["Property"].Value = ReplaceProperty(tempProperty.Name);
                            row["Value"].Value = " ";
                            deleteRows.Add(row);
                        }
                    }
                    else if (tempProperty.Action.ToLower() == "add if not exists" && !ignore)
                    {
                        // Unlike "add", this never changes an existing value. "update if exists"
                        // below is its mirror: it only rewrites rows that already exist and never
                        // creates one.
                        if (row == null)
                        {
                            row = propertyTable.CreateRow();
                            row["Property"].Value = ReplaceProperty(tempProperty.Name);
                            row["Value"].Value = ReplaceProperty(tempProperty.Value);
                            addRows.Add(row);
                        }
                    }
                    else if (tempProperty.Action.ToLower() == "update if exists" && !ignore)
                    {
                        if (row != null)
                        {
                            row["Value"].Value = ReplaceProperty(tempProperty.Value);
                        }
                    }
                }

                propertyTable.AddRows(addRows);
                propertyTable.DeleteRows(deleteRows);
            }
        }

        /// <summary>
        /// Adds one Registry row per template entry and makes sure its component exists. A missing
        /// component is created and linked to the main feature; an existing one must match the
        /// entry's bitness, or an AppRuntimeException stops the run.
        /// </summary>
        private void ApplyRegistries(TemplateConfig template)
        {
            var templateRegistries = template.Registries;
            if (templateRegistries != null)
            {
                var registryTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Registry");
                var componentTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Component");
                List<MsiDataRow> registryRows = new List<MsiDataRow>();
                foreach (TemplateRegistry tempRegistry in templateRegistries.Registries)
                {
                    // The component is looked up by the template's Component_ name as written,
                    // without ReplaceProperty.
                    MsiDataRow componentRow = componentTable.FindRows().Where("Component", tempRegistry.Component_).GetSingleResult();
                    MsiDataRow registryRow = registryTable.FindRows().Where("Registry", tempRegistry.Registry).GetSingleResult();
                    string newRegistryKey = tempRegistry.Registry;
                    registryRow = registryTable.CreateRow();
                    if (registryRow != null)
                    {
                        newRegistryKey = MsiDatabaseUtils.GenerateUniqueKey(registryTable, "Registry", tempRegistry.Registry);
                    }

                    // Root is copied unchanged, while the key, name, value and component columns
                    // are expanded through ReplaceProperty.
                    registryRow["Registry"].Value = ReplaceProperty(newRegistryKey);
                    registryRow["Root"].Value = tempRegistry.Root;
                    registryRow["Key"].Value = ReplaceProperty(tempRegistry.Key);
                    registryRow["Name"].Value = ReplaceProperty(tempRegistry.Name);
                    registryRow["Value"].Value = ReplaceProperty(tempRegistry.Value);
                    registryRow["Component_"].Value = ReplaceProperty(tempRegistry.Component_);
                    registryRows.Add(registryRow);

                    // A component created here gets a fresh braced upper-case GUID as its
                    // ComponentId and TARGETDIR as its directory.
                    if (componentRow == null)
                    {
                        componentRow = componentTable.CreateRow();
                        componentRow["Component"].Value = tempRegistry.Component_;
                        componentRow["ComponentId"].Value = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
                        componentRow["Directory_"].Value = "TARGETDIR";
                        // 260 is 4 plus the 256 bit that the else branch below reads as 64-bit. A
                        // component created for a 64-bit entry therefore passes that check on a
                        // later 64-bit entry.
                        if (tempRegistry.Is64bit)
                        {
                            componentRow["Attributes"].Value = 260;
                        }
                        else
                        {
                            componentRow["Attributes"].Value = 4;
                        }

                        // The KeyPath reuses the value stored in the Registry column, after
                        // ReplaceProperty, so it always names the new registry row.
                        componentRow["KeyPath"].Value = registryRow["Registry"].Value;
                        // The component row is committed at once, unlike registry rows. A later
                        // entry naming the same component finds it and goes through the bitness
                        // check instead of creating it again.
                        componentTable.AddRow(componentRow);
                        MsiDatabaseUtils.ConnectComponentToMainFeature(tempRegistry.Component_);
                    }
                    else
                    {
                        // Only the 256 flag is matched, so other listed flags, such as 512, do
                        // not affect the result.
                        int? matchedAttribute = MatchAttribute(ComponentAttributes.Where(a => (a & 256) == 256), componentRow["Attributes"].Value.ToNullableInt());
                        // Example: Attributes 260 gives MatchAttribute = 256, so the component
                        // counts as 64-bit and a 32-bit entry throws. Attributes 4 gives null, so
                        // the component counts as 32-bit and a 64-bit entry throws.
                        if (matchedAttribute != null && (matchedAttribute & 256) == 256)
                        {
                            if (!tempRegistry.Is64bit)
                            {
                                throw new AppRuntimeException(tempRegistry.Component_ + " component is 64-bit, but registry from template is 32-bit." + Environment.NewLine + "Registry key: " + newRegistryKey);
                            }
                        }
                        else if (tempRegistry.Is64bit)
                        {
                            throw new AppRuntimeException(tempRegistry.Component_ + " component is 32-bit, but registry from template is 64-bit." + Environment.NewLine + "Registry key: " + newRegistryKey);
                        }
                    }
                }

                // Registry rows are written only after every entry passes. A bitness error leaves
                // none of this call's registry rows in the table, although components from earlier
                // iterations were already added.
                registryTable.AddRows(registryRows);
            }
        }

        /// <summary>
        /// Creates or updates a CustomAction row and its InstallExecuteSequence entry for each
        /// template action. For types matching a binary-table case, it also copies the file from
        /// the template's Binaries folder into the Binary table.
        /// </summary>
        private void ApplyCustomActions(TemplateConfig template)
        {
            var templateCustomActions = template.CustomActions;
            if (templateCustomActions != null)
            {
                List<MsiDataRow> customActionsToAdd = new List<MsiDataRow>();
                List<MsiDataRow> installExecuteSequenceActionsToAdd = new List<MsiDataRow>();
                var customActionTable = MsiDatabaseUtils.FindOrInitPredefinedTable("CustomAction");
                var installExecuteSequenceTable = MsiDatabaseUtils.FindOrInitPredefinedTable("InstallExecuteSequence");
                bool hasExtendedTypeColumn = MsiDatabaseManager.GetDatabase().FindTable("CustomAction")
                    .HasColumn("ExtendedType");
                // When any action sets ExtendedType and the table lacks that column, the table is
                // rebuilt. A copy gains a non-key, optional int column of size 4 and replaces the
                // original. The table is then fetched again, because customActionTable still
                // refers to the deleted one.
                if (templateCustomActions.CustomActions.Where(x => x.ExtendedType.IsNotEmpty()).IsNotEmpty() &&
                    !hasExtendedTypeColumn)
                {
                    var newCATable = MsiDatabaseManager.GetDatabase().FindTable("CustomAction").Copy();
                    var extendedTypeColumn = newCATable.CreateColumn();
                    extendedTypeColumn.ColumnName = "ExtendedType";
                    extendedTypeColumn.DataType = typeof(int);
                    extendedTypeColumn.IsPrimaryKey = false;
                    extendedTypeColumn.IsRequired = false;
                    extendedTypeColumn.IsLocalizable = false;
                    extendedTypeColumn.Size = 4;
                    newCATable.AddColumn(extendedTypeColumn);
                    MsiDatabaseManager.GetDatabase().DeleteTable(customActionTable);
                    MsiDatabaseManager.GetDatabase().AddTable(newCATable);
                    customActionTable = MsiDatabaseManager.GetDatabase().FindTable("CustomAction");
                }

                foreach (TemplateCustomAction tempCA in templateCustomActions.CustomActions)
                {
                    // Looked up by the unexpanded Action name. New rows are queued until after the
                    // loop, while an existing row's Type, Source and Target are overwritten in
                    // place.
                    MsiDataRow customActionRow =
                        customActionTable.FindRows().Where("Action", tempCA.Action).GetSingleResult();
                    if (customActionRow == null)
                    {
                        customActionRow = customActionTable.CreateRow();
                        customActionRow["Action"].Value = ReplaceProperty(tempCA.Action);
                        customActionRow["Type"].Value = tempCA.Type;
                        customActionRow["Source"].Value = ReplaceProperty(tempCA.Source);
                        customActionRow["Target"].Value = ReplaceProperty(tempCA.Target);
                        // ExtendedType is written only when set, and the rebuild above ensures a
                        // column exists whenever any action sets it.
                        if (tempCA.ExtendedType.HasValue)
                        {
                            customActionRow["ExtendedType"].Value = tempCA.ExtendedType;
                        }

                        customActionsToAdd.Add(customActionRow);
                    }
                    else
                    {
                        customActionRow["Type"].Value = tempCA.Type;
                        customActionRow["Source"].Value = ReplaceProperty(tempCA.Source);
                        customActionRow["Target"].Value = ReplaceProperty(tempCA.Target);
                        if (tempCA.ExtendedType.HasValue)
                        {
                            customActionRow["ExtendedType"].Value = tempCA.ExtendedType;
                        }
                    }

                    var installExecuteSequenceRow = installExecuteSequenceTable.FindRows().Where("Action", tempCA.Action)
                        .GetSingleResult();
                    // A missing sequence entry is queued and added after the loop. Reusing
                    // customActionRow for it does not affect the action row, which is already
                    // queued or in the table.
                    if (installExecuteSequenceRow == null)
                    {
                        customActionRow = installExecuteSequenceTable.CreateRow();
                        customActionRow["Action"].Value = ReplaceProperty(tempCA.Action);
                        customActionRow["Condition"].Value = ReplaceProperty(tempCA.SequenceCondition);
                        customActionRow["Sequence"].Value = tempCA.SequenceNumber;
                        installExecuteSequenceActionsToAdd.Add(customActionRow);
                        // UpdateSequences gets the intended sequence number and the row involved.
                        // In both branches that row is the sequence row.
                        MsiDatabaseUtils.UpdateSequences(installExecuteSequenceTable, tempCA.SequenceNumber, customActionRow);
                    }
                    else
                    {
                        installExecuteSequenceRow["Condition"].Value = ReplaceProperty(tempCA.SequenceCondition);
                        installExecuteSequenceRow["Sequence"].Value = tempCA.SequenceNumber;
                        MsiDatabaseUtils.UpdateSequences(installExecuteSequenceTable, tempCA.SequenceNumber, installExecuteSequenceRow);
                    }

                    // Example: Type 6 is tested against 54, 53, 51 and so on down the list, and
                    // first matches 6. Type 1030 also yields 6, since bits outside a candidate are
                    // ignored. A Type that matches no candidate gives null and loads no binary.
                    int? typeAttribute = MatchAttribute(AllCATypes, tempCA.Type.ToNullableInt());
                    if (typeAttribute != null)
                    {
                        switch (typeAttribute)
                        {
                            case CustomActionTypeConstants.VbScriptInBinaryTable:
                            case CustomActionTypeConstants.JScriptInBinaryTable:
                            case CustomActionTypeConstants.ExeInBinaryTable:
                            case CustomActionTypeConstants.DllInBinaryTable:
                                    // The file path joins TemplatePath, the template name,
                                    // "Binaries" and Source. The Binary row keeps Source
                                    // unexpanded as its Name, matching the Source lookup below.
                                    string filePath = Path.Combine(Path.Combine(Path.Combine(DependencyManager.Find<TemplateConfigManager>().TemplatePath, template.TemplateName), "Binaries"), tempCA.Source);
                                if (File.Exists(filePath))
                                {
                                    // The open stream is placed in the Data column, and the row is
                                    // added while the stream is still open inside this using
                                    // block. An existing Binary row with the same name is deleted
                                    // first, so the file replaces it.
                                    using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read))
                                    {
                                        var binaryTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Binary");
                                        var checkBinaryRow = binaryTable.FindRows().Where("Name", tempCA.Source).GetSingleResult();
                                        MsiDataRow binaryRow = binaryTable.CreateRow();
                                        binaryRow["Name"].Value = tempCA.Source;
                                        binaryRow["Data"].Value = fs;
                                        if (checkBinaryRow.IsNotEmpty())
                                        {
                                            binaryTable.DeleteRow(checkBinaryRow);
                                        }

                                        binaryTable.AddRow(binaryRow);
                                    }
                                }
                                else
                                {
                                    // A missing file stops the run, and the message names the
                                    // Binaries folder that was searched.
                                    throw new AppRuntimeException(tempCA.Source + " missing from: \"" + Path.Combine(Path.Combine(Path.Combine(DependencyManager.Find<TemplateConfigManager>().TemplatePath, template.TemplateName), "Binaries")) + "\"");
                                }
                                break;
                        }
                    }
                }

                // Action rows are added before sequence rows, while Binary rows were already
                // written inside the loop.
                customActionTable.AddRows(customActionsToAdd);
                installExecuteSequenceTable.AddRows(installExecuteSequenceActionsToAdd);
            }
        }

        /// <summary>
        /// Skips the whole section when ApplyOn excludes the open database. Unlike property
        /// entries, "MSI" and "MST" are compared case-sensitively here, so "msi" applies to both
        /// kinds.
        /// </summary>
        private void ApplySummaryInformation(TemplateConfig template)
        {
            if (MsiDatabaseManager.GetDatabase().IsTransform && template.SummaryInformation.ApplyOn == "MSI")
            {
                return;
            }

            if (!MsiDatabaseManager.GetDatabase().IsTransform && template.SummaryInformation.ApplyOn == "MST")
            {
                return;
            }

            // Every text field follows the same rule: empty leaves it unchanged, "<delete>" in any
            // case clears it, and anything else is written after ReplaceProperty.
            if (template.SummaryInformation.Title.IsNotEmpty() && !ValueShouldBeDeleted(template.SummaryInformation.Title))
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Title =
                    ReplaceProperty(template.SummaryInformation.Title);
            }
            else if (template.SummaryInformation.Title.IsNotEmpty() && ValueShouldBeDeleted(template.SummaryInformation.Title))
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Title = "";
            }

            if (template.SummaryInformation.Subject.IsNotEmpty() && !ValueShouldBeDeleted(template.SummaryInformation.Subject))
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Subject =
                    ReplaceProperty(template.SummaryInformation.Subject);
            }
            else if (template.SummaryInformation.Subject.IsNotEmpty() && ValueShouldBeDeleted(template.SummaryInformation.Subject))
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Subject = "";
            }

            if (template.SummaryInformation.Author.IsNotEmpty() && !ValueShouldBeDeleted(template.SummaryInformation.Author))
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Author =
                    ReplaceProperty(template.SummaryInformation.Author);
            }
            else if (template.SummaryInformation.Author.IsNotEmpty() && ValueShouldBeDeleted(template.SummaryInformation.Author))
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Author = "";
            }

            if (template.SummaryInformation.Keywords.IsNotEmpty() && !ValueShouldBeDeleted(template.SummaryInformation.Keywords))
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Keywords =
                    ReplaceProperty(template.SummaryInformation.Keywords);
            }
            else if (template.SummaryInformation.Keywords.IsNotEmpty() && ValueShouldBeDeleted(template.SummaryInformation.Keywords))
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Keywords = "";
            }

            if (template.SummaryInformation.Comments.IsNotEmpty() && !ValueShouldBeDeleted(template.SummaryInformation.Comments))
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Comments = ReplaceProperty(template.SummaryInformation.Comments);
            }
            else if (template.SummaryInformation.Comments.IsNotEmpty() && ValueShouldBeDeleted(template.SummaryInformation.Comments))
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Comments = "";
            }

            // Numeric fields are written without token expansion, and only when set.
            if (template.SummaryInformation.Security.IsNotEmpty())
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Security = template.SummaryInformation.Security.ToInt();
            }

            if (template.SummaryInformation.ImageType.IsNotEmpty())
            {
                // ImageType is stored in WordCount, which the elevation step below then adjusts.
                MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount = template.SummaryInformation.ImageType.ToInt();
            }

            if (template.SummaryInformation.Language.IsNotEmpty())
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Language = template.SummaryInformation.Language;
            }

            if (template.SummaryInformation.CodePage.IsNotEmpty())
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.SummaryCodePage = template.SummaryInformation.CodePage.ToShort();
            }

            if (template.SummaryInformation.Schema.IsNotEmpty())
            {
                MsiDatabaseManager.GetDatabase().SummaryInfo.Schema = template.SummaryInformation.Schema.ToInt();
            }

            // The code treats a clear 8 bit as requiring elevation. "Required" clears the bit,
            // "Not Required" sets it, and any other value leaves WordCount as it is.
            bool hasElevatedPrivilages = (MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount & 8) != 8;
            if (template.SummaryInformation.RequiresElevatedPrivileges == "Required")
            {
                if (!hasElevatedPrivilages)
                {
                    int word = MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount;

                    // This runs only when bit 8 is set, so subtracting 8 clears exactly that bit:
                    // WordCount 10 becomes 2. The clamp at zero never changes the result here.
                    word = word - 8;
                    word = word < 0 ? 0 : word;
                    MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount = word;
                }
            }
            else if (template.SummaryInformation.RequiresElevatedPrivileges == "Not Required")
            {
                if (hasElevatedPrivilages)
                {
                    // This runs only when bit 8 is clear, so adding 8 sets that bit without a
                    // carry: 2 becomes 10.
                    MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount =
                        MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount + 8;
                }
            }
        }

        /// <summary>
        /// Expands every bracketed token in the text. "[PROPERTY_NAME]" becomes the Value of
        /// Property row NAME, and any other "[NAME]" becomes the output of the PowerShell property
        /// with that exact name; tokens that resolve to nothing stay as written. Example:
        /// "[PROPERTY_INSTALLDIR]bin", with INSTALLDIR set to "C:\App\", becomes "C:\App\bin". The
        /// input must not be null, since Regex.Matches throws on null.
        /// </summary>
        private string ReplaceProperty(string lineForRegex)
        {
            var matches = Regex.Matches(lineForRegex, BetweenBracketsRegex).Cast<Match>();
            if (matches != null)
            {
                foreach (Match match in matches)
                {
                    // Brackets and apostrophes are stripped, so "['PROPERTY_X']" resolves like
                    // "[PROPERTY_X]". Every occurrence of PROPERTY_ is then removed to get the row
                    // name.
                    string valueWithoutBrackets = Regex.Replace(match.ToString(), @"[\[\]']+", "");
                    if (valueWithoutBrackets.Contains("PROPERTY_"))
                    {
                        string propertyName = Regex.Replace(valueWithoutBrackets, "PROPERTY_", "");
                        var propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
                        if (propertyTable != null)
                        {
                            var row = propertyTable.FindRows().Where("Property", propertyName).GetSingleResult();
                            if (row != null)
                            {
                                // string.Replace swaps every copy of the token at once. If the row
                                // is missing, the token is left in the text.
                                lineForRegex = lineForRegex.Replace(match.ToString(), row["Value"].ValueAsString());
                            }
                        }
                    }
                    else
                    {
                        var powerShellProperties = DependencyManager.Find<TemplateConfigManager>().GetTemplatePowerShellProperties()?.PowerShellProperties;
                        if (powerShellProperties != null)
                        {
                            var powerShellProperty = powerShellProperties.Where(x => x.Name == valueWithoutBrackets).FirstOrDefault();
                            if (powerShellProperty != null)
                            {
                                // The script runs once per match. A token repeated in the text
                                // runs it again, even though the first Replace already swapped all
                                // copies.
                                string propertyValue = GetPowerShellScriptValue(powerShellProperty);
                                lineForRegex = lineForRegex.Replace(match.ToString(), propertyValue);
                            }
                        }
                    }
                }
                return lineForRegex;
            }
            return lineForRegex;
        }

        /// <summary>
        /// Runs the script at Path in a default single-threaded-apartment session and returns its
        /// output as text only when it yields exactly one object. No output, several objects or
        /// error records raise AppRuntimeException.
        /// </summary>
        private string GetPowerShellScriptValue(TemplatePowerShellProperty powerShellProperty)
        {
            try
            {
                var iss = InitialSessionState.CreateDefault();
                iss.ApartmentState = ApartmentState.STA;
                PowerShell ps = PowerShell.Create(iss);
                ps.AddCommand(powerShellProperty.Path);
                PSDataCollection<PSObject> output = new PSDataCollection<PSObject>();
                // The invocation is asynchronous and polled every 100 ms, so the wait can be
                // abandoned after Timeout. The pipeline is disposed before the timeout exception
                // is thrown.
                IAsyncResult result = ps.BeginInvoke<PSObject, PSObject>(null, output);

                DateTime begin = DateTime.Now;

                while (result.IsCompleted == false)
                {
                    Thread.Sleep(100);
                    if (DateTime.Now.Subtract(begin) > Timeout)
                    {
                        ps.Dispose();
                        throw new AppRuntimeException(powerShellProperty.Path + " is stuck and did not return a value for property: \"" + powerShellProperty.Name + "\" within 60 seconds");
                    }
                }

                // Exactly one output object wins even if errors were also written. Errors are
                // reported only when the output count is not one.
                if (output != null && output.Count == 1)
                {
                    ps.Dispose();
                    return output[0].ToString();
                }
                else if (ps.Streams.Error.IsNotEmpty())
                {
                    string errorString = "";
                    foreach (ErrorRecord error in ps.Streams.Error)
                    {
                        // The execution-policy failure gets an extra hint, and all error messages
                        // are joined with newlines.
                        if (error.Exception.Message.Contains("cannot be loaded because running scripts is disabled on this system", StringComparison.OrdinalIgnoreCase))
                        {
                            errorString += "\n" + error.Exception.Message + "\nPlease note that execution policy needs to be set for x86 PowerShell.";
                        }
                        else
                        {
                            errorString += "\n" + error.Exception.Message;
                        }
                    }

                    throw new AppRuntimeException(powerShellProperty.Path + " threw an exception for property: \"" + powerShellProperty.Name + "\"" + errorString);
                }
                else if (output == null || output.Count == 0)
                {
                    throw new AppRuntimeException(powerShellProperty.Path + " returns null value for property: \"" + powerShellProperty.Name + "\"");
                }
                else if (output.Count > 1)
                {
                    throw new AppRuntimeException(powerShellProperty.Path + " returns more than 1 value for property: " + powerShellProperty.Name + "\"");
                }
                return null;
            }
            catch (InvalidProgramException exception)
            {
                // Only InvalidProgramException is translated into the PowerShell version message;
                // every other exception passes through unchanged.
                throw new AppRuntimeException("PowerShell 3.0 or newer is required for templates that contain PowerShell properties.", exception);
            }
        }

        /// <summary>
        /// Case-insensitive test for DeleteConstant. A null value would throw, so callers test
        /// IsNotEmpty first.
        /// </summary>
        private bool ValueShouldBeDeleted(string value)
        {
            if (value.ToLower() == DeleteConstant)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the largest listed value whose bits are all set in attributeToMatch. It returns
        /// null when attributeToMatch is null or no value matches. Example: for 260 and
        /// ComponentAttributes, 2048, 1024 and 512 fail and 256 matches, so 256 is returned.
        /// </summary>
        public int? MatchAttribute(IEnumerable<int> allAttributes, int? attributeToMatch)
        {
            if (attributeToMatch != null)
            {
                foreach (int attribute in allAttributes.OrderByDescending(v => v))
                {
                    if ((attribute & attributeToMatch) == attribute)
                    {
                        return attribute;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// XML shape of a template's summary section. Text fields are attributes, while the numeric
    /// fields are elements read through string wrappers. An empty element becomes null, and
    /// non-numeric text makes int.Parse throw during deserialization.
    /// </summary>
    [XmlType("TemplateSummaryInformation")]
    public class TemplateSummaryInformation
    {
        [XmlAttribute("Title")]
        public string Title { get; set; }

        [XmlAttribute("Subject")]
        public string Subject { get; set; }

        [XmlAttribute("Author")]
        public string Author { get; set; }

        [XmlAttribute("Keywords")]
        public string Keywords { get; set; }

        [XmlAttribute("Comments")]
        public string Comments { get; set; }

        [XmlIgnore]
        public int? Security { get; set; }

        /// <summary>
        /// Returns null when Security is unset, so XmlSerializer writes no element for it.
        /// </summary>
        [XmlElement("Security")]
        public string SecurityAsText
        {
            get { return Security == null ? null : this.Security.ToString(); }
            set { this.Security = string.IsNullOrEmpty(value) ? null : int.Parse(value); }
        }

        [XmlIgnore]
        public int? ImageType { get; set; }

        [XmlElement("ImageType")]
        public string ImageTypeAsText
        {
            get { return ImageType == null ? null : this.ImageType.ToString(); }
            set { this.ImageType = string.IsNullOrEmpty(value) ? null : int.Parse(value); }
        }

        [XmlAttribute("Language")]
        public string Language { get; set; }

        [XmlIgnore]
        public int? CodePage { get; set; }

        [XmlElement("CodePage")]
        public string CodePageAsText
        {
            get { return CodePage == null ? null : this.CodePage.ToString(); }
            set { this.CodePage = string.IsNullOrEmpty(value) ? null : int.Parse(value); }
        }

        [XmlIgnore]
        public int? Schema { get; set; }

        [XmlElement("Schema")]
        public string SchemaAsText
        {
            get { return Schema == null ? null : this.Schema.ToString(); }
            set { this.Schema = string.IsNullOrEmpty(value) ? null : int.Parse(value); }
        }

        /// <summary>
        /// ApplySummaryInformation compares this exactly with "Required" and "Not Required"; other
        /// values leave the elevation bit alone.
        /// </summary>
        [XmlAttribute("RequiresElevatedPrivileges")]
        public string RequiresElevatedPrivileges { get; set; }

        /// <summary>
        /// Compared case-sensitively with "MSI" and "MST", so any other value applies the section
        /// to both database kinds.
        /// </summary>
        [XmlAttribute("ApplyOn")]
        public string ApplyOn { get; set; }
    }
}
