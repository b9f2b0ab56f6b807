using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SelraTix.Msix.Psf
{
    // The Package Support Framework's config.json. Properties the builder does not know (other
    // fixups and their settings) are kept as read and written back unchanged.

    public class PsfConfig
    {
        public List<PsfApplication> Applications { get; set; } = new List<PsfApplication>();

        public List<PsfProcess> Processes { get; set; } = new List<PsfProcess>();

        [JsonExtensionData]
        public Dictionary<string, JsonElement> AdditionalProperties { get; set; }
    }

    /// <summary>
    /// An application started through the PSF launcher: its manifest id, the real executable, its
    /// arguments and working directory.
    /// </summary>
    public class PsfApplication
    {
        public string Id { get; set; }

        public string Executable { get; set; }

        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }

        [JsonExtensionData]
        public Dictionary<string, JsonElement> AdditionalProperties { get; set; }
    }

    /// <summary>
    /// The fixups loaded into the processes whose name matches Executable, a regular expression.
    /// </summary>
    public class PsfProcess
    {
        public string Executable { get; set; }

        public List<PsfFixup> Fixups { get; set; }

        [JsonExtensionData]
        public Dictionary<string, JsonElement> AdditionalProperties { get; set; }
    }

    public class PsfFixup
    {
        public string Dll { get; set; }

        public PsfFixupConfig Config { get; set; }

        [JsonExtensionData]
        public Dictionary<string, JsonElement> AdditionalProperties { get; set; }
    }

    public class PsfFixupConfig
    {
        public List<PsfEnvVar> EnvVars { get; set; }

        [JsonExtensionData]
        public Dictionary<string, JsonElement> AdditionalProperties { get; set; }
    }

    /// <summary>
    /// An environment variable of the environment variable fixup; Useregistry "false" gives the
    /// value as written instead of reading it from the package registry.
    /// </summary>
    public class PsfEnvVar
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Useregistry { get; set; }
    }

    public enum PsfArchitecture
    {
        X86,
        X64
    }
}
