/*
 * Sends raw arguments to a command chosen by their first token. The constructor indexes every
 * alias of each command without regard to case. Execute looks up args[0] and passes the whole
 * array to that command, command name included.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.CLBase
{
    public class CommandLineExecutor
    {
        private readonly IDictionary<string, ICLCommand> _commands;

        public CommandLineExecutor(IEnumerable<ICLCommand> commands)
        {
            _commands = new Dictionary<string, ICLCommand>(StringComparer.OrdinalIgnoreCase);
            foreach (var command in commands)
            {
                foreach (var commandName in command.Commands)
                {
                    // Dictionary.Add throws ArgumentException if two commands register the same
                    // alias, even when the aliases differ only in case.
                    _commands.Add(commandName, command);
                }
            }
        }

        public void Execute(string[] args)
        {
            var command = GetCommand(args) ?? throw new UnsupportedCLArgException($"Unrecognized command: '{args.FirstOrDefault()}'.");
            command.Execute(args);
        }

        private ICLCommand GetCommand(string[] args)
        {
            // Null or empty args are looked up as the empty string, so no command matches unless
            // one registered "".
            var commandStr = args?.Length > 0 ? args[0] : string.Empty;

            return _commands.TryGetValue(commandStr, out ICLCommand command) ? command : null;
        }
    }
}
