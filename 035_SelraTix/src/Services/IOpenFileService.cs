/*
 * Contract for services that each handle some file types. Each service reports the extensions it
 * accepts, whether it needs a database opened, closed or either, and whether it opens or applies
 * files. A caller can use these to match files to a service.
 */
using SelraTix.Commons;
using System.Collections.Generic;

namespace SelraTix.Services
{
	public static class OpenFileConstants
	{
		/// <summary>
		/// Extensions include the leading dot and are in lower case.
		/// </summary>
		public const string MsiFileExtension = ".msi";
		public const string MspFileExtension = ".msp";
		public const string MstFileExtension = ".mst";
		public const string Ps1FileExtension = ".ps1";
		public const string RegFileExtension = ".reg";
	}
	public enum OpenFileAction
	{
		Open,
		Apply
	}
	public enum OpenFileDBState
	{
		Opened,
		Closed,
		Any
	}
	public interface IOpenFileService
	{
		void Open(IEnumerable<string> filePaths, ProgressCallback? progress = null);
		IReadOnlyCollection<string> SupportedExtension();
		OpenFileDBState SupportedDBState();
		OpenFileAction SupportedAction();
	}
}
