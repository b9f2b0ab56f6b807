/*
 * Turns ODBC driver registrations in imported registry data into ODBCDriver and ODBCAttribute
 * rows. Drivers are listed as values of the ODBC Drivers key in the native and WOW6432Node machine
 * views. For each driver, the sibling key named after it supplies Driver and Setup file paths, and
 * both must match files already in the File table. Each driver gets a new component in the driver
 * file's directory, and its other values become attribute rows. A driver whose files are not found
 * produces no rows but is still marked imported.
 */
using System;
using System.IO;
using System.Linq;

using SelraTix.Commons;
using SelraTix.Database;


namespace SelraTix.Services
{
	internal class ODBCDriverRegistryImportProvider : AbstractRegistryImportProvider
	{
		private const string HKLMODBCDriversKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers";
		private const string HKLMWOW64ODBCDriversKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\ODBC\ODBCINST.INI\ODBC Drivers";
		private const string DriverRegValue = "Driver";
		private const string SetupRegValue = "Setup";

		public override void Import(RegistryImportContext importContext)
		{
			var hklmOdbcNode = importContext.FindNode(ODBCDriverRegistryImportProvider.HKLMODBCDriversKey);
			var hklmWOW64OdbcNode = importContext.FindNode(ODBCDriverRegistryImportProvider.HKLMWOW64ODBCDriversKey);
			
			if (hklmOdbcNode != null && hklmOdbcNode.Items.IsNotEmpty())
			{
				foreach (var odbcDriver in hklmOdbcNode.Items)
				{
					// On 64-bit Windows the native key's drivers get the 64-bit component flag.
					// Drivers from the WOW6432Node view never get it.
					if (Environment.Is64BitOperatingSystem)
					{
						CreateODBCDriverRows(importContext, odbcDriver, ODBCDriverRegistryImportProvider.HKLMODBCDriversKey, true);
					}
					else
					{
						CreateODBCDriverRows(importContext, odbcDriver, ODBCDriverRegistryImportProvider.HKLMODBCDriversKey);
					}

					importContext.MarkImported(odbcDriver);
				}
			}

			if (hklmWOW64OdbcNode != null && hklmWOW64OdbcNode.Items.IsNotEmpty())
			{
				foreach (var odbcDriver in hklmWOW64OdbcNode.Items)
				{
					CreateODBCDriverRows(importContext, odbcDriver, ODBCDriverRegistryImportProvider.HKLMWOW64ODBCDriversKey);
					importContext.MarkImported(odbcDriver);
				}
			}
		}

		private void CreateODBCDriverRows(RegistryImportContext importContext, RegistryImportItem odbcDriverRegItem, string attributesKey, bool is64Bit = false)
		{
			// Any exception silently ends work on this driver. Rows added before it stay in their
			// tables.
			try
			{
				var componentTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Component");
				var odbcDriverTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ODBCDriver");
				var odbcAttributeTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ODBCAttribute");
				var fileTable = MsiDatabaseUtils.FindOrInitPredefinedTable("File");
				var name = odbcDriverRegItem.Name;

				var attributeNode =
					importContext.FindNode(CombineKey(attributesKey.Replace("\\ODBC Drivers", ""), name));
				if (attributeNode != null && attributeNode.Items.IsNotEmpty())
				{
					var driverItem = attributeNode.FindRegValueByName(DriverRegValue);
					var setupItem = attributeNode.FindRegValueByName(SetupRegValue);

					// Values go through TransformValue and then environment expansion before they
					// are matched to imported file keys. For example,
					// %SystemRoot%\System32\drv.dll matches only if that expanded path was
					// imported.
					var driverFilePath = TransformValue(importContext, driverItem?.Key, driverItem?.Type,
						driverItem?.Value, false).SafeToString();
					var setupFilePath = TransformValue(importContext, setupItem?.Key, setupItem?.Type,
						setupItem?.Value, false).SafeToString();

					var driverFileKey = importContext.FindFileKey(Environment.ExpandEnvironmentVariables(driverFilePath));
					var setupFileKey = importContext.FindFileKey(Environment.ExpandEnvironmentVariables(setupFilePath));

					// Both the driver file and the setup file must be in the package, or no driver
					// rows are written.
					if (driverFileKey.IsNotEmpty() && setupFileKey.IsNotEmpty())
					{
						MsiDataRow driverFileRow = MsiDatabaseManager.GetDatabase().FindTable("File")
																	 .FindRows().Where("File", driverFileKey)
																	 .GetSingleResult();
						MsiDataRow setupFileRow = MsiDatabaseManager.GetDatabase().FindTable("File")
																	.FindRows().Where("File", setupFileKey)
																	.GetSingleResult();

						var odbcDriverKey = MsiDatabaseUtils.GenerateUniqueKey(odbcDriverTable, DriverRegValue, name);

						var odbcDriverRow = odbcDriverTable.CreateRow();
						odbcDriverRow[DriverRegValue].Value = odbcDriverKey;
						// The driver row gets a new component rather than the driver file's own
						// one. See GetComponentKey.
						odbcDriverRow["Component_"].Value = GetComponentKey(driverFileKey, is64Bit);
						odbcDriverRow["Description"].Value = name;
						odbcDriverRow["File_"].Value = driverFileKey.SafeToString();
						odbcDriverRow["File_Setup"].Value = setupFileKey.SafeToString();
						odbcDriverTable.AddRow(odbcDriverRow);

						foreach (var attribute in attributeNode.Items)
						{
							var odbcSourceAttributeRow = odbcAttributeTable.CreateRow();
							// Driver and Setup are already stored as file keys in File_ and
							// File_Setup. UsageCount is not copied either.
							if (!attribute.Name.Equals(DriverRegValue, StringComparison.OrdinalIgnoreCase) &&
								!attribute.Name.Equals(SetupRegValue, StringComparison.OrdinalIgnoreCase) &&
								!attribute.Name.Equals("UsageCount", StringComparison.OrdinalIgnoreCase))
							{
								odbcSourceAttributeRow["Driver_"].Value = odbcDriverKey;
								odbcSourceAttributeRow["Attribute"].Value = attribute.Name;
								if (attribute.Value.GetType().FullName.Equals("System.Byte[]"))
								{
									// Same conversion as for data sources: the hex digits are
									// parsed as a decimal long, and the value is left unset when
									// parsing fails.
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
						// A FileName in short|long form is cut down to its long name, for both the
						// driver file and the setup file.
						if (driverFileRow["FileName"].ValueAsString().Contains("|"))
						{
							var filename = driverFileRow["FileName"].ValueAsString().Split('|')[1];
							driverFileRow["FileName"].Value = filename;
						}
						if (setupFileRow["FileName"].ValueAsString().Contains("|"))
						{
							var filename = setupFileRow["FileName"].ValueAsString().Split('|')[1];
							setupFileRow["FileName"].Value = filename;
						}

					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Finds the driver file's current component only to read its directory, then returns a new
		/// component created there. The file row keeps its original component.
		/// </summary>
		private string GetComponentKey(string fileKey, bool is64bit = false)
		{
			var componentFileRow = MsiDatabaseManager.GetDatabase().FindTable("File")
												.FindRows().Where("File", fileKey)
												.GetSingleResult();

			var componentKey = componentFileRow["Component_"].ValueAsString();

			var componentRow = MsiDatabaseManager.GetDatabase().FindTable("Component")
														 .FindRows().Where("Component", componentKey)
														 .GetSingleResult();

			var directoryKey = componentRow["Directory_"].ValueAsString();

			MsiDataRow newComponentRow = CreateNewComponent(fileKey, directoryKey, is64bit);
			return newComponentRow["Component"].ValueAsString();
		}

		private MsiDataRow CreateNewComponent(string possibleComponentKey, string directoryKey, bool is64bit = false)
		{
			MsiDataTable componentTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
			MsiDataRow newComponentRow = componentTable.CreateRow();

			// The key is derived from the file key and made unique with the _ODBCDriver_C suffix.
			string newComponentKey =
				MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", possibleComponentKey, "_ODBCDriver_C");

			newComponentRow = MsiDatabaseUtils.InsertNewComponent(newComponentKey);
			newComponentRow["Directory_"].Value = directoryKey;
			UpdateComponentAttributes(newComponentRow, directoryKey, is64bit);

			return newComponentRow;
		}

		/// <summary>
		/// Adds the permanent flag for each system folder and the shared-DLL flag for each
		/// shared-DLL folder met while walking up from directoryKey. Then it adds the 64-bit flag
		/// when requested. The sum replaces the component's Attributes.
		/// </summary>
		public void UpdateComponentAttributes(MsiDataRow componentRow, string directoryKey, bool is64bit = false)
		{
			int attrToAdd = 0;
			WalkDirectoryTreeUpWithAction(MsiDatabaseManager.GetDatabase().FindTable("Directory"),
				directoryKey, nextKey =>
				{
					if (MsiDatabaseConstants.SystemFolders.Contains(nextKey))
					{
						attrToAdd += (int)MsiComponentAttributesFlags.msidbComponentAttributesPermanent;
					}

					if (MsiDatabaseConstants.SharedDllCountFolders.Contains(nextKey))
					{
						attrToAdd += (int)MsiComponentAttributesFlags.msidbComponentAttributesSharedDllRefCount;
					}
				});
			if (is64bit)
			{
				attrToAdd += (int)MsiComponentAttributesFlags.msidbComponentAttributes64bit;
			}

			componentRow["Attributes"].Value = attrToAdd;
		}
	}
}
