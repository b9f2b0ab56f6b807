/*
 * Resolves "%NAME" to environment variable NAME of the current process, passed through
 * `SafeToString`; it never yields a row.
 */
using System;

using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.Services
{
    public class EnvironmentVariableExpressionResolver : IFormattedExpressionResolver
    {
        public MsiDataRow? ResolveRow(string valueWithPrefix)
        {
            return null;
        }



        public string ResolveText(string valueWithPrefix)
        {
            // For example, "%TEMP" reads the variable TEMP.
            string envVar = valueWithPrefix.Substring(1);
            return Environment.GetEnvironmentVariable(envVar).SafeToString();
        }
    }
}
