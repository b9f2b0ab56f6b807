/*
 * Base for package sections. Any JSON property without a matching member lands in UnknownFields,
 * which UnknownFieldsValidation inspects and the documentation skips.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    public class PackageObject
    {
        [JsonExtensionData]
        [PropertyMetadata(Ignore = true)]
        [UnknownFieldsValidation]
        public IDictionary<string, object>? UnknownFields { get; set; }
    }
}
