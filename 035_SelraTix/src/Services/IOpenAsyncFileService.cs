/*
 * File-open service contract that adds an awaitable open for several paths.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelraTix.Services
{
	internal interface IOpenAsyncFileService : IOpenFileService
	{
		Task OpenAsync(IEnumerable<string> filePaths);
	}
}
