using SelraTix.Commons;
using System;
using System.Linq;

namespace BriroVexCL
{
    public abstract class CLCommand : ICLCommand
    {
        public abstract string CommandName { get; }

        public abstract void Execute(string[] args);

        /// <summary>
        /// Returns the item after the argument name, or the default when the name is absent or
        /// last; throws when neither gives a non-empty value.
        /// </summary>
        protected string GetParamValue(string[] args, CommandLineArg param)
        {
            // throw exception if neither commmand-line nor default arg value contain valid argument values
            if (!ContainsParam(args, param) && param.DefaultValue.IsEmpty())
            {
                throw new UnsupportedCommandLineArgException($"{param.ArgName} argument is missing");
            }

            // search for param value in args by looking for the item *after* the command arg name
            var paramIndex = args.Select(arg => arg.ToLower()).ToList().IndexOf(param.ArgName.ToLower());
            // A missing name gives -1, making this 0; the paramIndex check below keeps args[0]
            // from being taken as the value.
            var paramValIndex = paramIndex + 1;

            // DefaultValue calls the supplier again on each read, so the supplier may run up to
            // twice per call.
            var paramValue = param.DefaultValue;
            // A name given as the last argument has no following item, so the default is kept; if
            // that is also empty the next check throws.
            if (paramIndex >= 0 && args.Length > paramValIndex)
            {
                paramValue = args.ElementAt(paramValIndex);
            }

            // throw exception if neither the command-line nor the default value provided valid argument values
            if (paramValue.IsEmpty())
            {
                throw new UnsupportedCommandLineArgException($"{param.ArgName} argument value is missing");
            }

            return paramValue;
        }

        /// <summary>
        /// True when any argument equals the name, ignoring case; value positions are also
        /// compared, so a value spelled like the name counts.
        /// </summary>
        protected bool ContainsParam(string[] args, CommandLineArg param)
        {
            return args.Any(arg => param.ArgName.Equals(arg, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Names one option; the default is computed on each read, not stored.
    /// </summary>
    public class CommandLineArg
    {
        private readonly Func<string> defaultValueSupplier;

        /// <summary>
        /// Creates an instance of CommandLineArg with a specified argument name and no default value.
        /// </summary>
        /// <param name="arg">The argument name.</param>
        public CommandLineArg(string arg)
        {
            ArgName = arg;
        }

        /// <summary>
        /// Creates an instance of CommandLineArg with a specified argument name and a function that returns a
        /// default value.
        /// </summary>
        /// <param name="arg">The argument name.</param>
        /// <param name="defaultValueSupplier">Function that returns a default argument value.</param>
        public CommandLineArg(string arg, Func<string> defaultValueSupplier)
        {
            ArgName = arg;
            this.defaultValueSupplier = defaultValueSupplier;
        }

        public string ArgName { get; }

        /// <summary>
        /// Returns the default value. If defaultValueSupplier is null, the default value will be null.
        /// </summary>
        public string DefaultValue
        {
            get { return defaultValueSupplier?.Invoke(); }
        }
    }
}
