/*
 * Awaits Result or Result<T> tasks and throws PMPCApiException with the error on failure,
 * otherwise returning the result unchanged.
 */
using System.Threading.Tasks;
using pmpc.appcatbroker.sdk.Models;

namespace SelraTix.Toolbox.UI.PMPC;

internal static class PMPCExtensions
{
    public static async Task<Result> ThrowOnError(this Task<Result> resultTask)
    {
        var result = await resultTask;

        ThrowOnError(result);

        return result;
    }

    public static async Task<Result<T>> ThrowOnError<T>(this Task<Result<T>> resultTask)
    {
        var result = await resultTask;

        // ToResult lets the typed overload share the private failure check.
        ThrowOnError(result.ToResult());

        return result;
    }

    private static void ThrowOnError(Result result)
    {
        if (result.IsFailure)
        {
            throw new PMPCApiException(result.Error!);
        }
    }
}
