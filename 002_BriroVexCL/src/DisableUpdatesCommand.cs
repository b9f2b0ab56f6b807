/*
 * Handles the "disableUpdates" command by reading a "true" or "false" argument, setting the shared
 * update settings' DisableUpdates flag to match, and saving them to updates.config.
 */
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.Updates;

namespace BriroVexCL
{
    public class DisableUpdatesCommand : CLCommand
    {
        public override string CommandName
        {
            get
            {
                return "disableUpdates";
            }
        }

        private static readonly CommandLineArg DisableUpdates = new CommandLineArg("true");
        private static readonly CommandLineArg EnableUpdates = new CommandLineArg("false");

        public override void Execute(string[] args)
        {
            // An empty argument list throws before the settings are looked up or saved.
            if (args.IsEmpty())
            {
                throw new UnsupportedCLArgException("No input parameters were provided");
            }

            var updateConfig = DependencyManager.Find<UpdatesSettings>();
            if (ContainsParam(args, DisableUpdates))
            {
                updateConfig.DisableUpdates = true;
            }

            // This check runs after the "true" check, so when both values are passed, "false" wins
            // and updates stay enabled.
            if (ContainsParam(args, EnableUpdates))
            {
                updateConfig.DisableUpdates = false;
            }

            // Saving happens even when neither value matched, writing the settings back unchanged.
            updateConfig.Save(true, true, "updates.config");
        }
    }
}
