/*
 * Runs ICE checks from one or more CUB files against an MSI database through a COM evaluation
 * service and returns the error and warning messages it reports. Validate opens the database and
 * makes a first pass over every CUB that only counts the checks, so the progress total is known up
 * front. A second pass sets a display callback that collects results and a status callback that
 * counts finished checks. Each CUB is closed after its pass and the database at the end, whatever
 * the outcome, and cancellation ends the passes early with the results gathered so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using SelraTix.Commons;
using SelraTix.Database.Exceptions;
using SelraTix.Database.Trackers;

namespace SelraTix.Database.Validation
{
    internal class ICEValidator : IICEValidator
    {
        private const char LocationSplitCharacter = '\t';
        /// <summary>
        /// Maps the severity number from the display callback to a result type; only keys in
        /// DefaultSupportedSeverities are looked up.
        /// </summary>
        private static readonly IDictionary<int, ICEValidationType> IceValidationSeverityMapping = new SafeKeyAccessDictionary<int, ICEValidationType>
        {
            [0] = ICEValidationType.Unknown,
            [1] = ICEValidationType.Error,
            [2] = ICEValidationType.Warning,
            [3] = ICEValidationType.Info
        };

        /// <summary>
        /// Severities kept as results, which map to Error and Warning; messages of other severities
        /// still update the status text but are not recorded.
        /// </summary>
        private static readonly IReadOnlyCollection<int> DefaultSupportedSeverities = new List<int>()
        {
            1,
            2
        }.AsReadOnly();

        /// <summary>
        /// cubFilePaths is enumerated twice, once to count and once to validate, so it must yield
        /// the same paths both times.
        /// </summary>
        public List<ICEValidationResult> Validate(string pathToDatabase, IEnumerable<string> cubFilePaths, ProgressCallback callback, CancellationToken cancellationToken)
        {
            var results = new List<ICEValidationResult>();
            IValidate validationService = ComLibrarySupport.LoadEvalComService();
            try
            {
                callback.SetMessage("Preparing validator...");
                validationService.OpenDatabase(pathToDatabase);
                // Counting first lets AddTotal set the full total before the real pass starts
                // calling AddProcessed.
                CalculateTotalICEsToValidate(validationService, cubFilePaths, callback, cancellationToken);

                foreach (var currentCub in cubFilePaths)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        callback.SetMessage("Cancelling validation...");
                        // Returns the results collected from earlier CUBs, once the finally block
                        // has closed the database.
                        break;
                    }
                    
                    try
                    {
                        validationService.OpenCUB(currentCub);
                        DisplayVal displayCallback = CreateDisplayCallback(currentCub, results, callback, cancellationToken);

                        validationService.SetDisplay(displayCallback);
                        Evalcomcallback progressCallback = CreateProgressCallback(callback, cancellationToken);

                        validationService.SetStatus(progressCallback);
                        // Runs the checks in the open CUB; the callbacks set above are called
                        // during this call.
                        validationService.Validate(null);

                        // Native code holds only function pointers to these delegates, so they
                        // stay reachable until Validate returns and the garbage collector cannot
                        // reclaim them during the run.
                        GC.KeepAlive(displayCallback);
                        GC.KeepAlive(progressCallback);
                    }
                    catch (Exception e)
                    {
                        // Adds the CUB file name to any failure; the outer handler passes this
                        // exception type through instead of wrapping it again.
                        throw new ICEValidationFailedException($"ICE validation failed when validating {Path.GetFileName(currentCub)}. Reason: {e.Message}", e);
                    }
                    finally
                    {
                        validationService.CloseCUB();
                    }
                }
            }
            catch (ICEValidationFailedException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new ICEValidationFailedException("ICE validation failed with exception", e);
            }
            finally
            {
                validationService.CloseDatabase();
            }

            return results;
        }

        private void CalculateTotalICEsToValidate(IValidate validationService, IEnumerable<string> cubFilePaths, ProgressCallback callback, CancellationToken cancellationToken)
        {
            // We need an initial pass over the CUB's to find out the total number of ICE checks we need to process.
            foreach (var cubFile in cubFilePaths)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    callback.SetMessage("Cancelling validation...");
                    return;
                }

                try
                {
                    validationService.OpenCUB(cubFile);
                    Evalcomcallback totalCallback = CreateTotalICEsToProcessCallback(callback, cancellationToken);

                    validationService.SetStatus(totalCallback);
                    // No display callback has been set at this point, so this pass records no
                    // results and only counts status messages.
                    validationService.Validate(null);

                    GC.KeepAlive(totalCallback);
                }
                catch
                {
                    // Replaces any failure with an exception that names the CUB file.
                    throw new ICEValidationFailedException($"ICE validation failed while validating {Path.GetFileName(cubFile)}");
                }
                finally
                {
                    validationService.CloseCUB();
                }
            }
        }

        private DisplayVal CreateDisplayCallback(string cubPath, List<ICEValidationResult> results, ProgressCallback callback, CancellationToken cancellationToken)
        {
            return new DisplayVal((IntPtr pContext, Int32 type, string value, string description, string location) =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    callback.SetMessage("Cancelling validation...");
                    return 0;
                }

                // The status text shows the CUB and the ICE name from value for every message,
                // whatever its severity.
                callback.SetMessage($"Validating CUB: {Path.GetFileName(cubPath)} - {value}");

                // Only capture specific severity messages (default : ERROR/WARNING)
                if (DefaultSupportedSeverities.Contains(type))
                {
                    var iceName = value;
                    var validationType = IceValidationSeverityMapping[type];

                    // The location is tab-separated: help, table, column, then primary key values.
                    // The fields h, File, FileName, k1, k2 give help h, table File, column
                    // FileName and keys k1 and k2; an empty location leaves the three text fields
                    // empty and the key null.
                    var locationArray = location.IsNotEmpty() ? location.Split(LocationSplitCharacter) : new string[0];

                    // we need to seed the lists with empty strings because they might reference fields that are not present in the location
                    var help = locationArray.Length > 0 ? locationArray[0] : string.Empty;
                    var table = locationArray.Length > 1 ? locationArray[1] : string.Empty;
                    var column = locationArray.Length > 2 ? locationArray[2] : string.Empty;

                    var primaryKeys = GetPrimaryKeys(locationArray);

                    if (primaryKeys.IsNotEmpty())
                    {
                        var primaryKey = new MsiDataRowPrimaryKey(primaryKeys);

                        var validationResult = new ICEValidationResult(iceName, validationType, description, help, cubPath, table, column, primaryKey);
                        results.Add(validationResult);
                    }
                    else
                    {
                        var validationResult = new ICEValidationResult(iceName, validationType, description, help, cubPath, table, column, null);
                        results.Add(validationResult);
                    }
                }

                return 1;
            });
        }

        private Evalcomcallback CreateTotalICEsToProcessCallback(ProgressCallback callback, CancellationToken cancellationToken)
        {
            return new Evalcomcallback((iStatus, szwData, pContext) =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    callback.SetMessage("Cancelling validation...");
                    return 0;
                }

                // Status 1 carries a check count as text, which is added to the running total once
                // per CUB.
                if (iStatus == 1)
                {
                    callback.AddTotal(szwData.ToInt());
                }

                return 0;
            });
        }

        private Evalcomcallback CreateProgressCallback(ProgressCallback callback, CancellationToken cancellationToken)
        {
            return new Evalcomcallback((int iStatus, string szwData, IntPtr pContext) =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    callback.SetMessage("Cancelling validation...");
                    return 0;
                }
                
                // Each status 6 counts one processed check, moving progress toward the total set
                // in the first pass.
                if (iStatus == 6)
                {
                    callback.AddProcessed();
                }

                return 1;
            });
        }

        /// <summary>
        /// Collects every field from index 3 onward; fewer than four fields give an empty list.
        /// </summary>
        private ICollection<string> GetPrimaryKeys(string[] locationArray)
        {
            var primaryKeys = new List<string>();

            if (locationArray.Length > 3)
            {
                for (var i = 3; i < locationArray.Length; i++)
                {
                    primaryKeys.Add(locationArray[i]);
                }
            }

            return primaryKeys;
        }
    }
}
