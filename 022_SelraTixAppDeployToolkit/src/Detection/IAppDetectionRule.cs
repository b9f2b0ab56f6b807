using System.Text.Json.Serialization;

namespace SelraTix.AppDeployToolkit.Detection;

/// <summary>
/// Common type of the detection rules kept in PackageInfo. Each rule is written to JSON with a
/// "$type" discriminator, so a list of rules reads back with each rule's own type.
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(MsiDetectionRule), "msi")]
[JsonDerivedType(typeof(RegistryDetectionRule), "registry")]
[JsonDerivedType(typeof(FileDetectionRule), "file")]
[JsonDerivedType(typeof(ScriptDetectionRule), "script")]
public interface IAppDetectionRule
{
}
