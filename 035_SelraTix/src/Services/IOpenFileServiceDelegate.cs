/*
 * Contract for opening files asynchronously, with an overload that can prefer applying a file over
 * opening it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelraTix.Services
{
	public interface IOpenFileServiceDelegate
	{
		Task Open(IEnumerable<string> filePaths);
		Task Open(IEnumerable<string> filePaths, bool preferApplyOverOpen);
	}
}
