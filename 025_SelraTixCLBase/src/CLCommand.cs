/*
 * Base class for commands that read named options from the raw argument array. Subclasses supply
 * the names they answer to and an Execute body, and call the static helpers to read option values.
 * Flags match without regard to case. A missing flag or value raises UnsupportedCLArgException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.CLBase
{
    public abstract class CLCommand : ICLCommand
    {
        public abstract string[] Commands { get; }

        public abstract void Execute(string[] args);

        public static string GetParamValue(string[] args, CommandLineArg param)
        {
            // This check fails only when the flag is absent and there is no default. With a
            // default, an absent flag falls through and the default is returned.
            if (!ContainsParam(args, param) && string.IsNullOrEmpty(param.DefaultValue))
            {
                throw new UnsupportedCLArgException($"{param.ArgName} argument is missing.");
            }

            // IndexOf finds the first match, so a repeated flag uses its first value. An absent
            // flag gives -1, which the index check below rejects.
            var index = args.Select(arg => arg.ToLower()).ToList().IndexOf(param.ArgName.ToLower());
            var valueIndex = index + 1;
            var value = param.DefaultValue;
            // The next token is taken as it is. If the flag is the last token, as in
            // ["run","--name"], the default is kept, and an empty default then fails below.
            if (index >= 0 && args.Length > valueIndex)
            {
                value = args.ElementAt(valueIndex);
            }

            if (string.IsNullOrEmpty(value))
            {
                throw new UnsupportedCLArgException($"{param.ArgName} argument value is missing.");
            }

            return value;
        }

        public static List<string> GetParamValues(string[] args, CommandLineArg param)
        {
            if (!ContainsParam(args, param) && string.IsNullOrEmpty(param.DefaultValue))
            {
                throw new UnsupportedCLArgException($"{param.ArgName} argument is missing.");
            }

            var index = args.Select(arg => arg.ToLower()).ToList().IndexOf(param.ArgName.ToLower());
            var valueIndex = index + 1;
            var values = new List<string>();
            if (index >= 0 && args.Length > valueIndex)
            {
                var value = args.ElementAt(valueIndex);
                // Takes consecutive tokens until one starts with "-" or the array ends. For
                // ["x","--ids","a","b","--v"] the result is [a, b].
                while (value != null && !value.StartsWith("-") && !value.StartsWith("--"))
                {
                    values.Add(value);
                    valueIndex++;
                    if (args.Length > valueIndex)
                    {
                        value = args.ElementAt(valueIndex);
                    }
                    else
                    {
                        value = null;
                    }
                }
            }

            // An empty result, such as a flag followed directly by another flag, ends in the
            // missing-value error.
            if (values.Count == 0)
            {
                throw new UnsupportedCLArgException($"{param.ArgName} argument value is missing.");
            }

            return values;
        }

        /// <summary>
        /// Each token must equal the whole flag name, ignoring case. A prefix does not count as a
        /// match.
        /// </summary>
        public static bool ContainsParam(string[] args, CommandLineArg param)
            => args.Any(arg => param.ArgName.Equals(arg, StringComparison.OrdinalIgnoreCase));
    }
}
