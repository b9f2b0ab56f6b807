/*
 * Contract for running ICE validation on a database file with given cub files, reporting progress
 * and honouring cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using SelraTix.Commons;
namespace SelraTix.Database.Validation
{
    internal interface IICEValidator
    {
        List<ICEValidationResult> Validate(string pathToDatabase, IEnumerable<string> cubFilePaths, ProgressCallback callback,
            CancellationToken cancellationToken);
    }
}
