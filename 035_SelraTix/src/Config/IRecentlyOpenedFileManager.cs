/*
 * Contract for recording a file path as recently opened.
 */
namespace SelraTix.Config
{
	internal interface IRecentlyOpenedFileManager
	{
		void Insert(string filePath);
	}
}
