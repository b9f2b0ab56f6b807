/*
 * Named option with an optional default. The supplier runs on every DefaultValue read, so the
 * default is computed late and may change between reads. With no supplier, the default is null.
 */
using System;

namespace SelraTix.CLBase
{
    public class CommandLineArg
    {
        private readonly string _argName;

        private readonly Func<string> _defaultValueSupplier;

        public CommandLineArg(string arg)
        {
            _argName = arg;
        }

        public CommandLineArg(string arg, Func<string> defaultValueSupplier)
        {
            _argName = arg;
            _defaultValueSupplier = defaultValueSupplier;
        }

        public string ArgName => _argName;

        public string DefaultValue => _defaultValueSupplier?.Invoke();
    }
}
