/*
 * Writes each package property into the Property table, replacing the value of a row that already
 * has that name. Properties marked to be saved on repair or upgrade also get a registry AppSearch
 * from AppSearchService.
 */
using System.Linq;
using SelraTix.Database;
using SelraTix.Commons;

namespace SelraTix.Msi.Builder
{
	/// <exclude />
	internal class ImportMsiPropertyOperation : IMsiBuildOperation
	{
		/// <summary>
		/// One search service is kept per operation instance and reused for every property.
		/// </summary>
		private readonly AppSearchService _searchService = new AppSearchService();

		public void Build(BuilderContext context)
		{
			if (context.Package.Properties.IsEmpty())
			{
				return;
			}

			context.ProgressCallback.SetMessage("Adding properties...");
			foreach (Package.MsiProperty property in context.Package.Properties)
			{
				// A property with an empty value gets no Property row, but can still get a
				// registry search below.
				if (property.Value.IsNotEmpty())
				{
					MsiDataRow row = context.PropertyTable.FindRows().Where("Property", property.Name).GetSingleResult();
					if (row == null)
					{
						row = context.PropertyTable.CreateRow();
						row["Property"].Value = property.Name;
						row["Value"].Value = property.Value;
						context.PropertyTable.AddRow(row);
					}
					else
					{
						// Overwrite values in the package
						row["Value"].Value = property.Value;
					}
				}

				// The comparison with true treats a null flag the same as false.
				if (property.SaveOnRepair == true || property.SaveOnUpgrade == true)
				{
					_searchService.CreateRegistryAppSearchForProperty(property, context);					
				}
			}
		}
	}
}
