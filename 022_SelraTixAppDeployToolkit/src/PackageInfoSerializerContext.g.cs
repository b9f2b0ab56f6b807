namespace SelraTix.AppDeployToolkit
{
    using global::System.Text.Json.Serialization;

    [global::System.Text.Json.Serialization.JsonSourceGenerationOptions(AllowTrailingCommas = true, PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase, WriteIndented = true)]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::SelraTix.AppDeployToolkit.PackageInfo))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::SelraTix.AppDeployToolkit.Detection.MsiDetectionRule))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::SelraTix.AppDeployToolkit.Detection.RegistryDetectionRule))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::SelraTix.AppDeployToolkit.Detection.ScriptDetectionRule))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::SelraTix.AppDeployToolkit.Detection.FileDetectionRule))]
    public partial class PackageInfoSerializerContext : JsonSerializerContext
    {
    }
}
