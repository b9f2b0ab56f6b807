/*
 * Describes one PSADT script layout for AdtPs1File: file names, regexes whose group 2 holds each
 * value, and the registry command noun.
 */
namespace SelraTix.Toolbox.PSADT;

public interface IAdtConfig
{
    string ScriptFileName { get; }

    string ExeFileName { get; }

    string AppNameRegex { get; }

    string AppVersionRegex { get; }

    string AppVendorRegex { get; }

    string AppScriptAuthorRegex { get; }

    string AppArchRegex { get; }

    string RegistryKeyCommand { get; }
}
