/*
 * Writes Windows Explorer context-menu entries into an MSI package's Registry table. For each
 * context-menu item in the package, Build first gets a component key from CreateComponent. It then
 * chooses one or more registry key prefixes from the item's file type and calls
 * AddContextMenuRegistryRows once for each prefix. Every row gets a unique key from RegistryUCVG
 * and uses Root 0, which is HKEY_CLASSES_ROOT in the MSI Registry table.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    internal class ImportContextMenuOperation : IMsiBuildOperation
    {
        public void Build(BuilderContext context)
        {
            // With no items, nothing is added, not even the shared component.
            if (context.Package.ContextMenu.IsEmpty())
            {
                return;
            }

            foreach (var item in context.Package.ContextMenu)
            {
                var componentKey = CreateComponent(context, item);

                if (item.FileType == ContextMenuType.AnyFileType)
                {
                    // For AnyFileType the key is the all-files class "*", e.g. "*\shell\<name>".
                    AddContextMenuRegistryRows(context, item, "*", componentKey);
                }
                else if (item.FileType == ContextMenuType.Directory)
                {
                    // note: folders with background.
                    AddContextMenuRegistryRows(context, item, $"{item.FileType}\\Background", componentKey);
                    // Directory items get two full sets of rows: one under Directory\Background
                    // and one under Directory itself.
                    AddContextMenuRegistryRows(context, item, item.FileType.ToString(), componentKey);
                }
                else if (item.FileType.ToString() == "exe")
                {
                    // Only the shell rows are written under SystemFileAssociations\.exe, so no
                    // extension-to-class row is added.
                    AddContextMenuRegistryRows(context, item, "SystemFileAssociations\\.exe", componentKey);
                }
                else
                {
                    // create file reg and open with
                    var fileRegistryTable = context.RegistryTable.CreateRow();
                    fileRegistryTable["Registry"].Value = context.RegistryUCVG.GenerateUniqueFor("Reg");
                    // Name is left unset, so this row sets the key's default value.
                    fileRegistryTable["Root"].Value = 0;
                    // Leading dots are trimmed, so a type named txt gives key ".txt" with default
                    // value "txt_auto_file". The shell rows below then go under "txt_auto_file".
                    fileRegistryTable["Key"].Value = $".{item.FileType.ToString().TrimStart('.')}";
                    fileRegistryTable["Value"].Value = $"{item.FileType.ToString().TrimStart('.')}_auto_file";
                    fileRegistryTable["Component_"].Value = componentKey;
                    context.RegistryTable.AddRow(fileRegistryTable);

                    AddContextMenuRegistryRows(context, item, $"{item.FileType.ToString().TrimStart('.')}_auto_file", componentKey);
                }
            }
        }

        private void AddContextMenuRegistryRows(BuilderContext context, ContextMenu contextMenu, string registryPrefix, string componentKey)
        {
            // The executable is converted once, and the result is reused for the command row.
            var formattedPath = context.ConvertToFormatted(contextMenu.Executable);

            var textRowShellText = context.RegistryTable.CreateRow();
            textRowShellText["Registry"].Value = context.RegistryUCVG.GenerateUniqueFor("Reg");
            textRowShellText["Root"].Value = 0;
            // Spaces are stripped only from the key segment, so "Open Here" becomes
            // shell\OpenHere, while the default value keeps the display text "Open Here".
            textRowShellText["Key"].Value = $"{registryPrefix}\\shell\\{contextMenu.Name.Replace(" ", string.Empty)}";
            textRowShellText["Value"].Value = contextMenu.Name;
            textRowShellText["Component_"].Value = componentKey;
            context.RegistryTable.AddRow(textRowShellText);

            // The Icon row is optional and is written as a named value on the same shell key.
            if (contextMenu.Icon.IsNotEmpty())
            {
                var iconRow = context.RegistryTable.CreateRow();
                iconRow["Registry"].Value = context.RegistryUCVG.GenerateUniqueFor("Reg");
                iconRow["Root"].Value = 0;
                iconRow["Key"].Value = $"{registryPrefix}\\shell\\{contextMenu.Name.Replace(" ", string.Empty)}";
                iconRow["Name"].Value = "Icon";
                iconRow["Value"].Value = context.ConvertToFormatted(contextMenu.Icon);
                iconRow["Component_"].Value = componentKey;
                context.RegistryTable.AddRow(iconRow);
            }

            var textRowShellCommand = context.RegistryTable.CreateRow();
            textRowShellCommand["Registry"].Value = context.RegistryUCVG.GenerateUniqueFor("Reg");
            textRowShellCommand["Root"].Value = 0;
            textRowShellCommand["Key"].Value = $"{registryPrefix}\\shell\\{contextMenu.Name.Replace(" ", string.Empty)}\\command";
            // The path is quoted so that paths with spaces stay one token. For example, arguments
            // of "%1" give "\"path\" %1".
            var value = $"\"{formattedPath}\"";

            if (contextMenu.Arguments.IsNotEmpty())
            {
                value += $" {contextMenu.Arguments}";
            }

            textRowShellCommand["Value"].Value = value;
            textRowShellCommand["Component_"].Value = componentKey;
            context.RegistryTable.AddRow(textRowShellCommand);
        }

        private string CreateComponent(BuilderContext context, ContextMenu contextMenu)
        {
            // When the executable is already a packaged file, the rows join that file's component.
            var existingComponentKey = context.FindFileComponentKey(contextMenu.Executable);

            if (existingComponentKey != null)
            {
                return existingComponentKey;
            }

            var componentKey = "HKCR_C";

            // The lookup ensures the shared HKCR_C component is inserted only once across all
            // items.
            if (context.ComponentTable.FindRows().Where("Component", componentKey).GetSingleResult() == null)
            {
                MsiDatabaseUtils.InsertNewComponent(context.ComponentTable, context.FeatureTable, context.FeatureComponentTable, componentKey);
            }

            return componentKey;
        }
    }
}
