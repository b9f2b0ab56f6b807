/*
 * Dispatches a command line to one of a fixed set of commands, picked by the first argument
 * without regard to case. The constructor fills the name table once, and Execute looks up args[0]
 * and hands the whole array, command name included, to that command. An empty array or an unknown
 * first word raises UnsupportedCommandLineArgException.
 */
using SelraTix.Commons;
using BriroVexCL.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriroVexCL
{
    public class CommandLineExecutor
    {
        private readonly IDictionary<string, ICLCommand> _commands = new Dictionary<string, ICLCommand>(StringComparer.OrdinalIgnoreCase);

        public CommandLineExecutor()
        {
            var snapshotCmd = new CaptureSnapshotsCommand();
            var buildMsiCmd = new BuildMsiCommand();
            var applyTemplateCmd = new ApplyTemplateCommand();
            var helpCommand = new HelpCommand();
            var activateLicenseCommand = new ActivateLicenseCommand();
            var msixValidateCommand = new MsixValidateCommand();
            var disableUpdatesCommand = new DisableUpdatesCommand();
            var psadtToIntuneCommand = new PSADTtoIntunewinCommand();

            // Add throws if two commands report the same CommandName, including names that differ
            // only in case, so every name must be unique.
            _commands.Add(snapshotCmd.CommandName, snapshotCmd);
            _commands.Add(buildMsiCmd.CommandName, buildMsiCmd);
            _commands.Add(applyTemplateCmd.CommandName, applyTemplateCmd);
            _commands.Add(helpCommand.CommandName, helpCommand);
            _commands.Add(activateLicenseCommand.CommandName, activateLicenseCommand);
            _commands.Add(msixValidateCommand.CommandName, msixValidateCommand);
            _commands.Add(disableUpdatesCommand.CommandName, disableUpdatesCommand);
            _commands.Add(psadtToIntuneCommand.CommandName, psadtToIntuneCommand);
        }

        public void Execute(string[] args)
        {
            var cmd = GetCommand(args);

            if (cmd == null)
            {
                // For an empty array FirstOrDefault gives null, so the message shows nothing after
                // the colon.
                throw new UnsupportedCommandLineArgException($"Unrecognized command: {args.FirstOrDefault()}{Environment.NewLine}Type \"mrp.exe help\" for usage.");
            }

            cmd.Execute(args);
        }

        private ICLCommand GetCommand(string[] args)
        {
            // The emptiness check runs first because First() throws on an empty array; a miss
            // returns null for Execute to report.
            return args.IsNotEmpty() && _commands.ContainsKey(args.First()) ? _commands[args.First()] : null;
        }
    }

    public class UnsupportedCommandLineArgException : Exception
    {
        public UnsupportedCommandLineArgException(string message) : base(message) { }
    }
}
