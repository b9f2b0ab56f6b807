/*
 * Fills the summary information stream of the database that owns the component table. Title,
 * keywords and comments are always set, and subject and author only when the package has a name
 * and a publisher.
 */
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.Msi.Builder
{
	/// <exclude />
	internal class ImportSummaryInfoOperation : IMsiBuildOperation
	{
		public void Build(BuilderContext context)
		{
			MsiDatabase database = context.ComponentTable.Database;

			database.SummaryInfo.Title = "Installation Database";

			if (context.Package.PackageName.IsNotEmpty())
			{
				database.SummaryInfo.Subject = context.Package.PackageName;
			}

			if (context.Package.Publisher.IsNotEmpty())
			{
				database.SummaryInfo.Author = context.Package.Publisher;
			}

			database.SummaryInfo.Keywords = "Installer";
			// The comments use the package name even when it is empty, giving "...required to
			// install ." in that case.
			database.SummaryInfo.Comments = "This installer database contains the logic and data required to install "
				+ context.Package.PackageName + ".";
		}
	}
}
