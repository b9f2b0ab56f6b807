/*
 * Runs delegates and discards any exception they throw; the value forms return default(T) on
 * failure, such as null or 0, so a failure looks the same as a genuine default result.
 */
using System;
using System.Threading.Tasks;

namespace SelraTix.Commons
{
    public static class ActionsExtensions
    {
        public static void SafeInvoke(this Action action)
        {
            try
            {
                action.Invoke();
            }
            catch
            {
                // Ignored
            }
        }

        public static T SafeInvoke<T>(this Func<T> action)
        {
            try
            {
                return action.Invoke();
            }
            catch
            {
                // Ignored
            }
            return default;
        }

        public static async Task<T> SafeInvokeAsync<T>(this Func<Task<T>> action)
        {
            try
            {
                // Awaiting inside the try also catches a faulted task, not just a synchronous
                // throw.
                return await action.Invoke();
            }
            catch
            {
                // Ignored
            }
            return default;
        }
    }
}
