/*
 * Chooses a resolver from the first character of an expression. "#" and "!" go to file resolution,
 * "$" to component, "%" to environment variables, and any other character goes to the
 * property-and-directory resolver, which receives the whole string with that character intact.
 * Input that `IsNotEmpty` rejects short-circuits to null for both the row and the text.
 */
using System.Collections.Generic;
using System.Linq;

using SelraTix.Commons;
using SelraTix.Database;



namespace SelraTix.Services
{
    public class DelegatingFormattedExpressionResolver : IFormattedExpressionResolver
    {

        private PropertyAndDirectoryExpressionResolver propertyAndDirectoryExpressionResolver;

        /// <summary>
        /// `GetDelegate` expects this indexer to give null for an unmapped prefix instead of
        /// throwing.
        /// </summary>
        private readonly IDictionary<string, IFormattedExpressionResolver> Delegates = new SafeKeyAccessDictionary<string, IFormattedExpressionResolver>();



        public DelegatingFormattedExpressionResolver()
        {
            propertyAndDirectoryExpressionResolver = new PropertyAndDirectoryExpressionResolver();
            // Both prefixes share one file resolver, which strips the first character and does not
            // distinguish the two.
            Delegates.Add("#", new FileExpressionResolver());
            Delegates.Add("!", new FileExpressionResolver());
            Delegates.Add("$", new ComponentExpressionResolver());
            Delegates.Add("%", new EnvironmentVariableExpressionResolver());
        }



        public MsiDataRow? ResolveRow(string valueWithPrefix)
        {
            if (valueWithPrefix.IsNotEmpty())
            {
                return GetDelegate(valueWithPrefix).ResolveRow(valueWithPrefix);
            }
            return null;
        }
        /// <summary>
        /// Returns null, not an empty string, for empty input, whereas the delegates return empty
        /// strings when nothing is found.
        /// </summary>
        public string? ResolveText(string valueWithPrefix)
        {
            if (valueWithPrefix.IsNotEmpty())
            {
                return GetDelegate(valueWithPrefix).ResolveText(valueWithPrefix);
            }
            return null;
        }



        private IFormattedExpressionResolver GetDelegate(string valueWithPrefix)
        {
            // For example, "ProductName" yields prefix "P", which is unmapped, so the fallback
            // resolver receives "ProductName" unchanged.
            string prefix = valueWithPrefix.ElementAt(0).ToString();
            IFormattedExpressionResolver? @delegate = Delegates[prefix];
            if (@delegate == null)
            {
                @delegate = propertyAndDirectoryExpressionResolver;
            }
            return @delegate;
        }
    }
}
