using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using SelraTix.Commons;

namespace SelraTix.Package.Serialization
{
    /// <summary>
    /// Determines the concrete type of the <code>DigitalSignature</code> property.
    /// <code>SourceType</code> is discovered at runtime from the <code>signWith</code> value.
    /// </summary>
    internal class DigitalSignatureConverter : JsonConverter<DigitalSignature>
    {
        /*
         * Azure Artifact Signing supports multiple authentication methods, determined by runtime configuration,
         * however each authentication method shares the same SourceType - AzureArtifactSigning.
         */
        private static readonly Dictionary<DigitalSignatureSource, Type> TypeBySource = new()
        {
            [DigitalSignatureSource.Thumbprint] = typeof(ThumbprintSignature),
            [DigitalSignatureSource.AzureArtifactSigning] = typeof(AzureArtifactSigningSignature),
            [DigitalSignatureSource.GenerateTestCertificate] = typeof(TestCertificateSignature),
        };

        public override DigitalSignature Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // The whole object is buffered, so signWith can be read wherever it appears before the
            // concrete type is chosen.
            using var doc = JsonDocument.ParseValue(ref reader);
            if (!doc.RootElement.TryGetProperty("signWith", out JsonElement sourceElement)
                || sourceElement.GetString().IsEmpty())
            {
                // A missing or empty signWith still deserializes, as InvalidDigitalSignature, so
                // validation reports the problem instead of the parser throwing.
                return JsonSerializer.Deserialize<InvalidDigitalSignature>(doc, options)!;
            }

            // unknown signWith values are deserialized as an invalid signature
            var signWithString = sourceElement.GetString();
            if (!TypeBySource.TryGetValue(new DigitalSignatureSource(signWithString), out var sourceClass))
            {
                return JsonSerializer.Deserialize<InvalidDigitalSignature>(doc, options)!;
            }

            // The concrete types are expected to carry no converter of their own that would send
            // them back to this one.
            return (DigitalSignature)JsonSerializer.Deserialize(doc, sourceClass, options)!;
        }

        public override void Write(Utf8JsonWriter writer, DigitalSignature value, JsonSerializerOptions options)
        {
            // Exclude this converter to avoid infinite recursion
            var newOptions = new JsonSerializerOptions(options);
            newOptions.Converters.Remove(this);

            // The runtime type is used so properties of the concrete signature class are written,
            // not only the base class ones.
            string json = JsonSerializer.Serialize(value, value.GetType(), newOptions);
            writer.WriteRawValue(json, skipInputValidation: false);
        }
    }
}
