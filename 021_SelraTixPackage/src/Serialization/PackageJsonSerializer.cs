/*
 * Serializes packages to JSON and back using a single options object built in the constructor. The
 * options use camelCase names and indented output, and they accept comments and trailing commas on
 * input. They also register converters for plain enums, registry entries, icons and digital
 * signatures, plus one converter for each EnumString type.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SelraTix.Package.Serialization
{
    public class PackageJsonSerializer : IPackageSerializer
    {
        /// <summary>
        /// Shared by every call; System.Text.Json locks an options instance after its first use, so
        /// converters can only be added here in the constructor.
        /// </summary>
        private readonly JsonSerializerOptions _jsonSerializerOptions;

        public PackageJsonSerializer()
        {
            _jsonSerializerOptions = new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                WriteIndented = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true
            };

            // JsonStringEnumConverter covers ordinary C# enums by name; EnumString types are
            // classes, so they need the converters registered below.
            _jsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
            _jsonSerializerOptions.Converters.Add(new RegistryConverter());
            _jsonSerializerOptions.Converters.Add(new IconSourceConverter());
            _jsonSerializerOptions.Converters.Add(new DigitalSignatureConverter());

            // Each EnumStringConverter<T> handles exactly one type T, so every EnumString type
            // that appears in a package needs its own line here.
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<OutputType>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<Platform>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<RegistryType>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<MsiEnvVarType>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<MsiEnvVarOnInstallAction>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<MsiEnvVarOnUninstallAction>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<MsiEnvVarValueAction>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<MsiIniFileValueAction>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<CompressionLevel>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<ContextMenuType>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<ServiceStartAccount>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<ServiceStartupType>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<MsiServiceErrorControl>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<MsiServiceType>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<StartupType>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<MsixCapabilityName>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<MsixDeviceCapabilityName>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<MsiCustomActionSequence>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<FirewallExceptionBinding>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<FirewallExceptionProfile>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<FirewallExceptionProtocol>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<DigitalSignatureSource>());
            _jsonSerializerOptions.Converters.Add(new EnumStringConverter<AzureArtifactSigningCredentials>());
        }

        public T Deserialize<T>(string json)
        {
            // A JSON literal null yields default(T), and malformed JSON throws JsonException.
            return JsonSerializer.Deserialize<T>(json, _jsonSerializerOptions);
        }

        public string Serialize<T>(T obj)
        {
            // The static type T, not the runtime type, decides which properties are written.
            return JsonSerializer.Serialize(obj, _jsonSerializerOptions);
        }

        public string Escape(string value)
        {
            return JsonEncodedText.Encode(value, null).ToString();
        }
    }
}
