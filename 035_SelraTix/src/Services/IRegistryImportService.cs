/*
 * Internal contract that imports a sequence of items and returns nothing to the caller.
 */
using System.Collections.Generic;

namespace SelraTix.Services;

interface IRegistryImportService
{
    void Import(IEnumerable<RegistryImportItem> importItems);
}
