/*
 * Contract for extracting cabinets or single files from a package and building cabinets,
 * optionally reporting progress.
 */
using System;
using System.Collections.Generic;
using SelraTix.Commons;

namespace SelraTix.Database.Services
{
    internal interface ICabService
    {
        void ExtractCab(string cabinetNameInMediaTable, Action<string> extractCabsbCallback = null);
        void ExtractCabs(IEnumerable<string> cabinetNamesInMediaTable, Action<string> extractCabsCallback = null);
        void ExtractFiles(IEnumerable<string> fileKeys);
        /// <summary>
        /// The collection overload takes several build requests in one call with one progress
        /// callback.
        /// </summary>
        void Build(CabBuildRequest buildRequest, ProgressCallback callback = null);
        void Build(IEnumerable<CabBuildRequest> buildRequestCollection, ProgressCallback callback = null);
    }
}
