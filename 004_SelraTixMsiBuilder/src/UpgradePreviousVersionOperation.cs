/*
 * Writes upgrade data into the package's MSI tables. The UpgradeCode property is always set, from
 * the package's code in braced upper case or from a new GUID when the package has none. Only when
 * the package has an upgrade code does it go on: one Upgrade row per code with VersionMax set to
 * that code's version and a generated action property, a detect-only row for newer installs,
 * SecureCustomProperties listing every action property, an error-message custom action, and the
 * FindRelatedProducts sequencing that triggers it.
 */
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.Msi.Builder {
    class UpgradePreviousVersionOperation : IMsiBuildOperation {
        public void Build(BuilderContext context) {
            if (context.Package.UpgradeCode.IsNotEmpty()) {
                context.ProgressCallback.SetMessage("Adding upgrade information...");
            }

            var upgradeCode = context.Package.UpgradeCode.IsNotEmpty()
                ? FormatUpgradeCode(context.Package.UpgradeCode)
                : MsiDatabaseUtils.GenerateGuid();
            // A found UpgradeCode row is updated in place; AddedToTable separates it from a new
            // row, so only a new row is added.
            var upgradeCodeProperty = context.PropertyTable.FindRows().Where("Property", "UpgradeCode").GetSingleResult() ?? context.PropertyTable.CreateRow();
            upgradeCodeProperty["Value"].Value = upgradeCode;
            if (!upgradeCodeProperty.AddedToTable) {
                context.PropertyTable.AddRow(upgradeCodeProperty);
            }

            // With no package upgrade code, the generated GUID is stored but no Upgrade rows or
            // actions are written.
            if (context.Package.UpgradeCode.IsEmpty()) return;

            AddUpgradeCode(context, upgradeCode, context.Package.Version);
            
            if (context.Package.SecondaryUpgradeCodes.IsNotEmpty()) {
                foreach (var secondaryUpgradeCode in context.Package.SecondaryUpgradeCodes) {
                    AddUpgradeCode(context, FormatUpgradeCode(secondaryUpgradeCode.UpgradeCode), secondaryUpgradeCode.Version);
                }
            }
            
            // This row detects rather than removes: VersionMin is the package version and it sets
            // NEWERPRODUCTFOUND, the property the error action below depends on.
            var upgradeRow = context.UpgradeTable.CreateRow();
            upgradeRow["UpgradeCode"].Value = upgradeCode;
            upgradeRow["VersionMin"].Value = context.Package.Version;
            upgradeRow["Attributes"].Value = (int)MsiDatabaseConstants.UpgradeAttributes.UpgradeAttributeDetectOnlyValue;
            upgradeRow["ActionProperty"].Value = "NEWERPRODUCTFOUND";
            context.UpgradeTable.AddRow(upgradeRow);

            var secureCustomPropertiesRow = context.PropertyTable.CreateRow();
            secureCustomPropertiesRow["Property"].Value = "SecureCustomProperties";
            // Built after all Upgrade rows are in, so it joins every action property, e.g.
            // "UPGRADEPROPERTY;NEWERPRODUCTFOUND" for one code in a fresh table.
            var secureCustomPropertiesValue = GetSecureCustomPropertiesValue(context.UpgradeTable);
            secureCustomPropertiesRow["Value"].Value = secureCustomPropertiesValue;
            context.PropertyTable.AddRow(secureCustomPropertiesRow);

            //Add Custom Action about A higher version is already installed
            var customActionNewerIsFound = context.CustomActionTable.CreateRow();
            customActionNewerIsFound["Action"].Value = "CA_NEWERPRODUCTFOUND";
            customActionNewerIsFound["Type"].Value = CustomActionTypes.DisplayErrorMessage;
            customActionNewerIsFound["Target"].Value = "A higher version is already installed.";
            context.CustomActionTable.AddRow(customActionNewerIsFound);

            // The sequence is read back from the returned row instead of assumed to be 300.
            var sequenceRow = MsiDatabaseUtils.AddStandartAction(context.InstallExecuteSequenceTable, "FindRelatedProducts", 300);
            var sequence = sequenceRow["Sequence"].Value.ToInt();

            // One step after FindRelatedProducts, which has by then set NEWERPRODUCTFOUND, passed
            // here with the action.
            MsiDatabaseUtils.AddStandartAction(context.InstallExecuteSequenceTable, "CA_NEWERPRODUCTFOUND", ++sequence, "NEWERPRODUCTFOUND");
        }

        private void AddUpgradeCode(BuilderContext context, string upgradeCode, string version) {
            var upgradeRow = context.UpgradeTable.CreateRow();
            upgradeRow["UpgradeCode"].Value = upgradeCode;
            upgradeRow["VersionMax"].Value = version;
            upgradeRow["Attributes"].Value = 0;
            // The shared generator gives each Upgrade row its own property name:
            // "UPGRADEPROPERTY", then "UPGRADEPROPERTY1".
            var actionProperty = context.UpgradeActionColumnUCVG.GenerateUniqueFor("UPGRADEPROPERTY");
            upgradeRow["ActionProperty"].Value = actionProperty;
            context.UpgradeTable.AddRow(upgradeRow);
        }

        private string FormatUpgradeCode(string upgradeCode) {
            // " {abc-def} " becomes "{ABC-DEF}"; a code with no braces gets them added.
            return ("{" + upgradeCode.Trim().TrimStart('{').TrimEnd('}') + "}").ToUpper();
        }

        private string GetSecureCustomPropertiesValue(MsiDataTable upgradeTable) {
            var actionProperties = upgradeTable.Rows.Select(row => row["ActionProperty"].ValueAsString()).ToArray();
            return string.Join(";", actionProperties);
        }
    }
}
