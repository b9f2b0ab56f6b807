/*
 * Imports a collection of source paths under the given settings and returns one result.
 */
using System.Collections.Generic;

using SelraTix.Commons;

namespace SelraTix.Services;

public interface IFileImportService
{
    FileImportResult Import(ICollection<PathReference> sourcePaths, FileImportSettings fileImportSettings);
}
