/*
 * Re-checks the Component rows named by a set of keys in the database returned by
 * MsiDatabaseManager.GetDatabase(). A component that no row references, counting only tables with
 * a Component_ column other than FeatureComponents, is deleted together with its FeatureComponents
 * rows. For a referenced component, an empty KeyPath only has its attribute flags reset. A
 * non-empty KeyPath is kept when it names a Registry, ODBCDataSource or File row owned by that
 * component, chosen by the Attributes flags. Otherwise the KeyPath is repointed to a File, then
 * Registry, then ODBCDataSource row of the component, or cleared. The three Set…KeyPathAttribute
 * helpers leave at most one of the registry and ODBC flags set.
 */
using SelraTix.Database;
using SelraTix.Commons;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Utils
{
    internal static class ComponentUtils
    {
        internal static void EvaluateKeyPathOrCleanup(IEnumerable<MsiDataRow> rowsWithComponentFKToProcess)
        {
            // Each row contributes its Component_ text. Repeated values are harmless because the
            // string overload walks only distinct keys.
            EvaluateKeyPathOrCleanup(rowsWithComponentFKToProcess.Select(row => row["Component_"].ValueAsString()));
        }

        internal static void EvaluateKeyPathOrCleanup(IEnumerable<string> componentKeysToProcess)
        {
            // With no keys, it returns before any table is looked up, so nothing is changed or
            // deleted.
            if (componentKeysToProcess.IsEmpty())
            {
                return;
            }

            // Without a Component table nothing can be evaluated or deleted, so FeatureComponents
            // is also left untouched.
            MsiDataTable componentTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
            if (componentTable == null)
            {
                return;
            }

            // Any of these three may be null. Every later use checks for null, so a missing table
            // just means no match of that kind.
            MsiDataTable fileTable = MsiDatabaseManager.GetDatabase().FindTable("File");
            MsiDataTable registryTable = MsiDatabaseManager.GetDatabase().FindTable("Registry");
            MsiDataTable odbcDataSourceTable = MsiDatabaseManager.GetDatabase().FindTable("ODBCDataSource");

            // Leaving FeatureComponents out means a component referenced only there counts as
            // unused, so it is deleted and its FeatureComponents rows are removed at the end.
            List<MsiDataTable> tablesWithKeyPath = MsiDatabaseManager.GetDatabase().Tables.Where(x => !"FeatureComponents".Equals(x.TableName))
                .Where(x => x.HasColumn("Component_")).ToList();
            List<MsiDataRow> componentsToDelete = new List<MsiDataRow>();
            foreach (string componentName in componentKeysToProcess.Distinct())
            {
                // Keys with no matching Component row are skipped.
                MsiDataRow component = componentTable.FindRows().Where("Component", componentName).GetSingleResult();
                if (component == null)
                {
                    continue;
                }

                // if there are no rows that would have this component, then we could just delete it. 
                // If there is a row that is using this component, then we need to check to see if that row needs to be evaluated
                if (tablesWithKeyPath.SelectMany(x => x.Rows).Where(x => x["Component_"].ValueAsString().Equals(componentName)).Count() == 0)
                {
                    componentsToDelete.Add(component);
                    continue;
                }

                string keyPath = component["KeyPath"].ValueAsString();
                int? attributesValue = component["Attributes"].Value.ToNullableInt();
                // if the keypath is empty, that is still considered valid according to ICE so only the attributes are reset.
                if (String.IsNullOrEmpty(keyPath))
                {
                    component["Attributes"].Value = SetFileKeyPathAttribute(attributesValue);
                    continue;
                }

                // The registry flag is tested first, then ODBC, and file is the default. A KeyPath
                // such as "Reg1" is kept only if Registry row "Reg1" has Component_ equal to this
                // component. If the chosen table is missing or the row belongs elsewhere, control
                // falls through to repointing.
                if ((attributesValue & MsiInterop.MSIDBCOMPONENTATTRIBUTESREGISTRYKEYPATH) != 0)
                {
                    if (registryTable != null)
                    {
                        MsiDataRow registryMatch = registryTable.FindRows().Where("Registry", keyPath).GetSingleResult();
                        if (registryMatch != null && registryMatch["Component_"].ValueAsString().Equals(component["Component"].ValueAsString()))
                        {
                            continue;
                        }
                    }
                }
                else if ((attributesValue & MsiInterop.MSIDBCOMPONENTATTRIBUTESODBCDATASOURCE) != 0)
                {
                    if (odbcDataSourceTable != null)
                    {
                        MsiDataRow odbcMatch = odbcDataSourceTable.FindRows().Where("DataSource", keyPath).GetSingleResult();
                        if (odbcMatch != null && odbcMatch["Component_"].ValueAsString().Equals(component["Component"].ValueAsString()))
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    if (fileTable != null)
                    {

                        MsiDataRow fileMatch = fileTable.FindRows().Where("File", keyPath).GetSingleResult();
                        if (fileMatch != null && fileMatch["Component_"].ValueAsString().Equals(component["Component"].ValueAsString()))
                        {
                            continue;
                        }
                    }
                }

                // Reached only when the current KeyPath is not valid. A File row of the component
                // is preferred, then Registry, then ODBCDataSource, and the attribute flags are
                // set to match the kind chosen.
                if (fileTable != null)
                {
                    MsiDataRow fileMatch = fileTable.FindRows().Where("Component_", component["Component"].ValueAsString()).GetSingleResult();
                    if (fileMatch != null)
                    {
                        component["KeyPath"].Value = fileMatch["File"].Value;
                        component["Attributes"].Value = SetFileKeyPathAttribute(attributesValue);
                        continue;
                    }
                }
                if (registryTable != null)
                {
                    MsiDataRow registryMatch = registryTable.FindRows().Where("Component_", component["Component"].ValueAsString()).GetSingleResult();
                    if (registryMatch != null)
                    {
                        component["KeyPath"].Value = registryMatch["Registry"].Value;
                        component["Attributes"].Value = SetRegistryKeyPathAttribute(attributesValue);
                        continue;
                    }
                }
                if (odbcDataSourceTable != null)
                {
                    MsiDataRow odbcMatch = odbcDataSourceTable.FindRows().Where("Component_", component["Component"].ValueAsString()).GetSingleResult();
                    if (odbcMatch != null)
                    {
                        component["KeyPath"].Value = odbcMatch["DataSource"].Value;
                        component["Attributes"].Value = SetODBCDataSourceKeyPathAttribute(attributesValue);
                        continue;
                    }
                }
                //no match, reset it to file
                component["KeyPath"].Value = null;
                // With no owning row of any kind, KeyPath becomes null and the flags revert to
                // file form, the same state as the empty-KeyPath case above.
                component["Attributes"].Value = SetFileKeyPathAttribute(attributesValue);
            }
            // Unused components are removed in one batch only after every key has been evaluated.
            componentTable.DeleteRows(componentsToDelete);

            // Only FeatureComponents rows of components deleted in this call are removed, and a
            // missing FeatureComponents table is skipped.
            MsiDataTable featureComponents = MsiDatabaseManager.GetDatabase().FindTable("FeatureComponents");
            //After causing the deletion, we also need to cleanup the FeatureComponents as well.
            if (featureComponents != null)
            {
                // Inner join of FeatureComponents.Component_ to the deleted rows' Component value.
                // Because each component name is processed once, each matching FeatureComponents
                // row appears once in the list.
                List<MsiDataRow> featureComponentsToDelete = featureComponents.Rows.Join(componentsToDelete, featureComp => featureComp["Component_"].ValueAsString(),
                comp => comp["Component"].ValueAsString(), (featureComp, comp) => new { featureComp }).Select(x => x.featureComp).ToList();

                featureComponents.DeleteRows(featureComponentsToDelete);
            }
        }

        /// <summary>
        /// Switches to registry form by clearing the ODBC flag and setting the registry flag,
        /// leaving all other bits as they were. A null input stays null, since lifted &amp; and |
        /// with null yield null.
        /// </summary>
        internal static int? SetRegistryKeyPathAttribute(int? attributeValue)
        {
            //clear the below then set it
            if ((attributeValue & MsiInterop.MSIDBCOMPONENTATTRIBUTESODBCDATASOURCE) != 0)
            {
                attributeValue = attributeValue & ~MsiInterop.MSIDBCOMPONENTATTRIBUTESODBCDATASOURCE;
            }
            if ((attributeValue & MsiInterop.MSIDBCOMPONENTATTRIBUTESREGISTRYKEYPATH) == 0)
            {
                attributeValue = attributeValue | MsiInterop.MSIDBCOMPONENTATTRIBUTESREGISTRYKEYPATH;
            }
            return attributeValue;
        }

        /// <summary>
        /// File form is the absence of both flags: both are cleared, other bits are kept, and null
        /// stays null.
        /// </summary>
        internal static int? SetFileKeyPathAttribute(int? attributeValue)
        {
            //clear both flags
            if ((attributeValue & MsiInterop.MSIDBCOMPONENTATTRIBUTESODBCDATASOURCE) != 0)
            {
                attributeValue = attributeValue & ~MsiInterop.MSIDBCOMPONENTATTRIBUTESODBCDATASOURCE;
            }
            if ((attributeValue & MsiInterop.MSIDBCOMPONENTATTRIBUTESREGISTRYKEYPATH) != 0)
            {
                attributeValue = attributeValue & ~MsiInterop.MSIDBCOMPONENTATTRIBUTESREGISTRYKEYPATH;
            }
            return attributeValue;
        }

        /// <summary>
        /// Mirror of the registry helper: clears the registry flag and sets the ODBC flag, keeping
        /// other bits.
        /// </summary>
        private static int? SetODBCDataSourceKeyPathAttribute(int? attributeValue)
        {
            //clear the below then set it
            if ((attributeValue & MsiInterop.MSIDBCOMPONENTATTRIBUTESREGISTRYKEYPATH) != 0)
            {
                attributeValue = attributeValue & ~MsiInterop.MSIDBCOMPONENTATTRIBUTESREGISTRYKEYPATH;
            }
            if ((attributeValue & MsiInterop.MSIDBCOMPONENTATTRIBUTESODBCDATASOURCE) == 0)
            {
                attributeValue = attributeValue | MsiInterop.MSIDBCOMPONENTATTRIBUTESODBCDATASOURCE;
            }
            return attributeValue;
        }
    }
}
