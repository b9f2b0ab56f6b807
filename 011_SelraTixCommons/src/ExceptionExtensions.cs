/*
 * Peels wrappers from reflection and task exceptions, e.g. a TargetInvocationException around an
 * IOException returns the IOException; null stays null.
 */
using System;
using System.Reflection;

namespace SelraTix.Commons;

public static class ExceptionExtensions
{
    public static Exception Unwrap(this Exception ex)
    {
        while (ex != null &&
               (ex is TargetInvocationException || ex is AggregateException))
        {
            ex = ex.InnerException;
        }
        return ex;
    }
}
