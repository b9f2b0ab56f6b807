/*
 * Declares two registry import contracts: a service that imports a sequence of items, and a
 * provider that imports from a context.
 */
using SelraTix.Commons;
using SelraTix.Services;
using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;

namespace SelraTix.Services {
    internal interface IRegistryImportService {
        void Import(IEnumerable<RegistryImportItem> importItems);
    }

    interface IRegistryImportProvider {
        void Import(RegistryImportContext importContext);
    }
}
