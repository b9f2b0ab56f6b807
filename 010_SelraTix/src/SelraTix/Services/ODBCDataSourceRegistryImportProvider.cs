/*
 * Turns ODBC data source definitions found in imported registry data into ODBCDataSource and
 * ODBCSourceAttribute rows. Three locations are read: per-user, machine-wide, and the machine-wide
 * 32-bit view. In each, the values of the ODBC Data Sources key map a source name to its driver
 * description. Every named source gets its own component whose key path is the data source row.
 * Registry items turned into rows are marked imported, and the parent ODBC keys are marked too
 * when they hold a single item with a null value.
 */
using System;
using System.Linq;

using SelraTix.Database;
using SelraTix.Commons;

namespace SelraTix.Services
{
	internal class ODBCDataSourceRegistryImportProvider : AbstractRegistryImportProvider
	{
		private const string HKCUODBCDataSourcesKey = @"HKEY_CURRENT_USER\SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources";
		private const string HKLMODBCDataSourcesKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources";
		private const string HKLMWOW64ODBCDataSourcesKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\ODBC\ODBC.INI\ODBC Data Sources";

		public override void Import(RegistryImportContext importContext)
		{
			var hkcuOdbcNode = importContext.FindNode(ODBCDataSourceRegistryImportProvider.HKCUODBCDataSourcesKey);
			var hklmOdbcNode = importContext.FindNode(ODBCDataSourceRegistryImportProvider.HKLMODBCDataSourcesKey);
			var hklmWOW64OdbcNode = importContext.FindNode(HKLMWOW64ODBCDataSourcesKey);
			// The Component table is only used to make component keys unique. The rows themselves
			// are created by InsertNewComponent.
			var componentTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Component");

			if (hkcuOdbcNode != null && hkcuOdbcNode.Items.IsNotEmpty())
			{
				foreach (var odbcDataSource in hkcuOdbcNode.Items)
				{
					// Unnamed entries, such as the key's default value, are no data sources.
					if (odbcDataSource.Name.IsNotEmpty())
					{
						var dataSourceName = odbcDataSource.Name;
						var componentKey = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", dataSourceName, "_ODBC");
						// Registration 1 registers the source per user, matching its HKCU origin.
						// The machine locations pass 0, which is per machine.
						var odbcDataSourceKey = CreateODBCDataSourceRows(importContext, odbcDataSource, componentKey,
							HKCUODBCDataSourcesKey, 1);
						MsiDataRow newComponentRow = MsiDatabaseUtils.InsertNewComponent(componentKey);
						newComponentRow["Attributes"].Value = MsiDatabaseConstants.ODBCDataSourceKeyPathAttribute;
						newComponentRow["KeyPath"].Value = odbcDataSourceKey;
						importContext.MarkImported(odbcDataSource);
					}
				}

				MarkImportedIfEmpty(importContext,
					@"HKEY_CURRENT_USER\SOFTWARE\ODBC\ODBC.INI");
				MarkImportedIfEmpty(importContext, @"HKEY_CURRENT_USER\SOFTWARE\ODBC");
			}

			if (hklmOdbcNode != null && hklmOdbcNode.Items.IsNotEmpty())
			{
				foreach (var odbcDataSource in hklmOdbcNode.Items)
				{
					if (!odbcDataSource.Name.IsNotEmpty())
						continue;
					var dataSourceName = odbcDataSource.Name;
					var componentKey = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", dataSourceName, "_ODBC");
					var odbcDataSourceKey = CreateODBCDataSourceRows(importContext, odbcDataSource, componentKey,
						HKLMODBCDataSourcesKey);

					MsiDataRow newComponentRow = MsiDatabaseUtils.InsertNewComponent(componentKey);
					newComponentRow["Attributes"].Value = MsiDatabaseConstants.ODBCDataSourceKeyPathAttribute;
					if (Environment.Is64BitOperatingSystem)
					{
						// On 64-bit Windows, machine-wide sources from the native key get
						// Attributes 288 instead of the shared constant.
						newComponentRow["Attributes"].Value = 288;
					}

					newComponentRow["KeyPath"].Value = odbcDataSourceKey;
					importContext.MarkImported(odbcDataSource);
				}

				MarkImportedIfEmpty(importContext,
					@"HKEY_LOCAL_MACHINE\SOFTWARE\ODBC\ODBC.INI");
				MarkImportedIfEmpty(importContext, @"HKEY_LOCAL_MACHINE\SOFTWARE\ODBC");
			}

			if (hklmWOW64OdbcNode != null && hklmWOW64OdbcNode.Items.IsNotEmpty())
			{
				foreach (var odbcDataSource in hklmWOW64OdbcNode.Items)
				{
					if (!odbcDataSource.Name.IsNotEmpty())
						continue;
					var dataSourceName = odbcDataSource.Name;
					var componentKey = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", dataSourceName, "_ODBC");
					// Sources from the WOW6432Node view keep the shared attribute constant on
					// every system.
					var odbcDataSourceKey = CreateODBCDataSourceRows(importContext, odbcDataSource, componentKey,
						HKLMWOW64ODBCDataSourcesKey, 0);

					MsiDataRow newComponentRow = MsiDatabaseUtils.InsertNewComponent(componentKey);
					newComponentRow["Attributes"].Value = MsiDatabaseConstants.ODBCDataSourceKeyPathAttribute;
					newComponentRow["KeyPath"].Value = odbcDataSourceKey;
					importContext.MarkImported(odbcDataSource);
				}

				MarkImportedIfEmpty(importContext,
					@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\ODBC\ODBC.INI");
				MarkImportedIfEmpty(importContext, @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\ODBC");
			}
		}

		private string CreateODBCDataSourceRows(RegistryImportContext importContext,
												RegistryImportItem odbcDataSourceRegItem, string componentKey,
												string attributesKey, int registration = 0)
		{
			var odbcDataSourceTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ODBCDataSource");
			var odbcAttributeTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ODBCSourceAttribute");
			var name = odbcDataSourceRegItem.Name;
			// The data source key and the component key are made unique separately, both from the
			// source name with the _ODBC suffix.
			var odbcDataSourceKey = MsiDatabaseUtils.GenerateUniqueKey(odbcDataSourceTable, "DataSource", name, "_ODBC");
			var odbcDataSourceUpdatedKey = odbcDataSourceKey;

			var odbcDataSourceRow = odbcDataSourceTable.CreateRow();
			odbcDataSourceRow["DataSource"].Value = odbcDataSourceUpdatedKey;
			odbcDataSourceRow["Component_"].Value = componentKey;
			odbcDataSourceRow["Description"].Value = name;
			odbcDataSourceRow["DriverDescription"].Value = odbcDataSourceRegItem.Value;
			odbcDataSourceRow["Registration"].Value = registration;
			odbcDataSourceTable.AddRow(odbcDataSourceRow);

			// Attributes live in a sibling key named after the source. For a source MyDSN listed
			// under ...\ODBC.INI\ODBC Data Sources, they are read from ...\ODBC.INI\MyDSN.
			var attributeNode =
				importContext.FindNode(CombineKey(attributesKey.Replace("\\ODBC Data Sources", ""), name));
			if (attributeNode != null && attributeNode.Items.IsNotEmpty())
			{
				foreach (var attribute in attributeNode.Items)
				{
					var odbcSourceAttributeRow = odbcAttributeTable.CreateRow();
					// Driver and LastUser are not copied as attributes, but every item is still
					// marked imported.
					if (!attribute.Name.Equals("Driver", StringComparison.OrdinalIgnoreCase) &&
						!attribute.Name.Equals("LastUser", StringComparison.OrdinalIgnoreCase))
					{
						odbcSourceAttributeRow["DataSource_"].Value = odbcDataSourceUpdatedKey;
						odbcSourceAttributeRow["Attribute"].Value = attribute.Name;
						if (attribute.Value != null && attribute.Value.GetType().FullName.Equals("System.Byte[]"))
						{
							// Binary values are read as their hex digits and parsed as a decimal
							// number. Bytes 01 00 give "0100" and so 100. Bytes such as 1A fail to
							// parse, which leaves Value unset while the row is still added.
							if (long.TryParse(BitConverter.ToString((byte[])attribute.Value).Replace("-", ""),
									out long value))
							{
								odbcSourceAttributeRow["Value"].Value = value;
							}
						}
						else
						{
							odbcSourceAttributeRow["Value"].Value = attribute.Value.SafeToString();
						}

						odbcAttributeTable.AddRow(odbcSourceAttributeRow);
					}

					importContext.MarkImported(attribute);
				}

				// Subkeys of the attribute key are marked imported as well, without producing any
				// rows.
				attributeNode.WalkTreeDownWithAction(node => node.Items.ForEach(x => importContext.MarkImported(x)));
			}

			return odbcDataSourceKey;
		}

		private void MarkImportedIfEmpty(RegistryImportContext importContext, string key)
		{
			var hkcuOdbcIniNode = importContext.FindNode(key);
			// The key is marked only when it holds exactly one item and that item's value is null.
			if (hkcuOdbcIniNode.Items.Count == 1 && hkcuOdbcIniNode.Items.First().Value == null)
			{
				importContext.MarkImported(hkcuOdbcIniNode);
			}
		}
	}
}
