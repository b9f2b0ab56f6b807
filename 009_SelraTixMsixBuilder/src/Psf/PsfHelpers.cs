using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.PortableExecutable;
using System.Text.Json;
using System.Text.Json.Serialization;
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Psf
{
    /// <summary>
    /// Names and files of the Package Support Framework. Its binaries (PsfLauncher32/64.exe,
    /// PsfRuntime32/64.dll, PsfRunDll32/64.exe, EnvVarFixup32/64.dll) are taken from the PSF folder
    /// beside the entry assembly. The config names a fixup DLL without its 32/64 suffix; PSF loads
    /// the one matching the process.
    /// </summary>
    public static class PsfHelpers
    {
        private const string ConfigJsonFileName = "config.json";
        private const string EnvVarFixupName = "EnvVarFixup";

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            WriteIndented = true
        };

        /// <summary>
        /// The package path of the config: config.json at the package root.
        /// </summary>
        public static string GetConfigJsonPath() => ConfigJsonFileName;

        public static PsfConfig JsonToPsfConfig(string json) => JsonSerializer.Deserialize<PsfConfig>(json, JsonOptions);

        public static string PsfConfigToJson(PsfConfig psfConfig) => JsonSerializer.Serialize(psfConfig, JsonOptions);

        /// <summary>
        /// The bitness of the executable; when it cannot be read, the package architecture decides
        /// (x64 and arm64 give X64).
        /// </summary>
        public static PsfArchitecture GetPsfArchitecture(string executablePath, ST_Architecture_v2 packageArchitecture)
        {
            if (File.Exists(executablePath) && PeArchitecture(executablePath) is PsfArchitecture architecture)
            {
                return architecture;
            }

            return packageArchitecture == ST_Architecture_v2.x64 || packageArchitecture == ST_Architecture_v2.arm64 ? PsfArchitecture.X64 : PsfArchitecture.X86;
        }

        public static string GetPsfLauncherName(PsfArchitecture architecture) => "PsfLauncher" + Bitness(architecture) + ".exe";

        /// <summary>
        /// The launcher and runtime files for the architecture, as paths in the PSF folder.
        /// </summary>
        public static IEnumerable<string> GetPsfRuntimeFiles(PsfArchitecture architecture)
        {
            var bitness = Bitness(architecture);
            return new[]
            {
                Path.Combine(PsfDirectory, "PsfLauncher" + bitness + ".exe"),
                Path.Combine(PsfDirectory, "PsfRuntime" + bitness + ".dll"),
                Path.Combine(PsfDirectory, "PsfRunDll" + bitness + ".exe")
            };
        }

        public static string GetPsfEnvVarFixupDllName() => EnvVarFixupName + ".dll";

        public static IEnumerable<string> GetPsfEnvVarFixupFiles(PsfArchitecture architecture)
        {
            return new[] { Path.Combine(PsfDirectory, EnvVarFixupName + Bitness(architecture) + ".dll") };
        }

        private static string PsfDirectory => Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "PSF");

        private static string Bitness(PsfArchitecture architecture) => architecture == PsfArchitecture.X64 ? "64" : "32";

        private static PsfArchitecture? PeArchitecture(string executablePath)
        {
            try
            {
                using (var stream = File.OpenRead(executablePath))
                {
                    var machine = new PEHeaders(stream).CoffHeader.Machine;
                    return machine == Machine.Amd64 || machine == Machine.Arm64 ? PsfArchitecture.X64 : PsfArchitecture.X86;
                }
            }
            catch (BadImageFormatException)
            {
                return null;
            }
        }
    }
}
