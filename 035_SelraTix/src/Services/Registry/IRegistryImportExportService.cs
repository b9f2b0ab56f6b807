/*
 * Contract for reading .reg files into RegImportFile objects and for importing, one at a time or
 * in batches, from either paths or parsed files. It also exports a registry tree node to a file.
 * Every read and import overload takes an optional progress callback.
 */
using System.Collections.Generic;
using SelraTix.UI.Registry;
using SelraTix.Commons;

namespace SelraTix.Services.Registry
{
	public interface IRegistryImportExportService
	{
		RegImportFile ReadRegFile(string filePath, ProgressCallback? callback = null);
		IEnumerable<RegImportFile> ReadRegFiles(IEnumerable<string> filePaths, ProgressCallback? callback = null);
		void Import(string filePath, ProgressCallback? callback = null);
		void Import(IEnumerable<string> filePaths, ProgressCallback? callback = null);
		void Import(RegImportFile importFile, ProgressCallback? callback=null);
		void Import(IEnumerable<RegImportFile> importFiles, ProgressCallback? callback = null);
		void Export(RegistryTreeViewNode node, string exportFilePath);
	}
}
