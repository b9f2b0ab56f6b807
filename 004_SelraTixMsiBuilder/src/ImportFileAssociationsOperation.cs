/*
 * Turns the package's file associations into Extension, ProgId, Icon and Verb rows. An association
 * is written only when its executable was already imported as a file whose component belongs to a
 * feature; any other association is skipped without an error.
 */
using System.Linq;
using SelraTix.Database;
using SelraTix.Package;
using SelraTix.Commons;

namespace SelraTix.Msi.Builder
{
    internal class ImportFileAssociationsOperation : IMsiBuildOperation
    {
        public void Build(BuilderContext context)
        {
            if (context.Package.FileAssociations.IsEmpty())
                return;

            context.ProgressCallback.SetMessage("Adding file associations...");

            // Generates Icon table names from the ProgId with an .ico suffix, unique within the
            // Name column across all associations in this pass.
            var iconUCVG = new UniqueColumnValueGenerator(context.IconTable, "Name", ".ico", true);

            foreach (var fileAssociation in context.Package.FileAssociations)
            {
                var componentKey = context.FindFileComponentKey(fileAssociation.Executable);
                if (componentKey.IsEmpty())
                    continue; //file is not in msi

                //find feature name
                var feature = context.FeatureComponentTable.FindRows().Where("Component_", componentKey).GetSingleResult()?["Feature_"].ValueAsString();
                if (feature.IsEmpty())
                    continue; //file/component is not in a feature

                var progId = fileAssociation.ProgId;
     
                //insert extension row
                var extensionRow = context.ExtensionTable.CreateRow();
                extensionRow["Extension"].Value = fileAssociation.FileType;
                extensionRow["Component_"].Value = componentKey;
                extensionRow["ProgId_"].Value = progId;
                extensionRow["Feature_"].Value = feature;
                context.ExtensionTable.AddRow(extensionRow);

                //insert prog id rows
                var progIdRow = context.ProgIdTable.CreateRow();
                progIdRow["ProgId"].Value = progId;

                //insert icon data as row
                if (fileAssociation.Icon != null)
                {
                    var iconRow = context.IconTable.CreateRow();
                    var iconName = iconUCVG.GenerateUniqueFor(progId);
                    iconRow["Name"].Value = iconName;

                    // The stream is disposed as soon as this block ends, right after the row that
                    // holds it is added.
                    using (var iconStream = fileAssociation.Icon.IconAsStream)
                    {
                        iconRow["Data"].Value = iconStream;
                        context.IconTable.AddRow(iconRow);

                        //set icon column to icon data name
                        progIdRow["Icon_"].Value = iconName;
                    }
                }

                // IconIndex is set to 0 even when no icon row exists, in which case Icon_ stays
                // unset.
                progIdRow["IconIndex"].Value = 0;
                context.ProgIdTable.AddRow(progIdRow);

                if (fileAssociation.Verbs.IsNotEmpty())
                {
                    foreach (var fileVerb in fileAssociation.Verbs)
                    {
                        //insert file verb row
                        var verbRow = context.VerbTable.CreateRow();
                        verbRow["Extension_"].Value = fileAssociation.FileType;
                        // The verb key drops spaces while Command keeps the display text, so "Open
                        // With" gives Verb "OpenWith" and Command "Open With".
                        verbRow["Verb"].Value = fileVerb.Name.Replace(" ", string.Empty);
                        verbRow["Command"].Value = fileVerb.Name;
                        verbRow["Argument"].Value = fileVerb.Arguments;

                        context.VerbTable.AddRow(verbRow);
                    }
                }
            }
        }
    }
}
