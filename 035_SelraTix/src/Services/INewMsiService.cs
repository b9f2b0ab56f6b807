/*
 * Contract for creating a new MSI file at a given path.
 */
namespace SelraTix.Services
{
	public interface INewMsiService
	{
		void New(string newMsiPath);
	}
}
