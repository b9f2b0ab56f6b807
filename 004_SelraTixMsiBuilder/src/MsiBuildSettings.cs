/*
 * Options for one MsiBuilder.Build call: summary-info author and creating app, cabinet skipping,
 * file import options, and the progress and error callbacks.
 */
using System.Security.Cryptography.X509Certificates;
using SelraTix.Commons;

namespace SelraTix.Msi.Builder
{
	public class MsiBuildSettings
	{
		public string SavedBy { get; set; }
		public string CreatingApp { get; set; }
		public bool SkipCabBuild { get; set; }
		public FileImportSettings FileImportSettings { get; set; }
		public ProgressCallback ProgressCallback { get; set; }
		public HandleFileImportErrorsCallback HandleFileImportErrorsCallback { get; set; }
	}
}
