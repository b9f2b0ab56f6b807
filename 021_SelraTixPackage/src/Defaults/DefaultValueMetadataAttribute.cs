using System;

namespace SelraTix.Package.Defaults;

/// <summary>
/// Describes a provider's default for documentation output; it has no effect on how defaults are
/// applied.
/// </summary>
public class DefaultValueMetadataAttribute : Attribute
{
	public DefaultValueMetadataAttribute()
	{
	}

	public DefaultValueMetadataAttribute(string description, bool asJson = false)
	{
		Description = description;
		// When AsJson is true, Description must hold valid JSON.
		AsJson = asJson;
	}

	/// <summary>
	/// Description of the default value supports HTML
	/// </summary>
	public string Description { get; set; }

	/// <summary>
	/// Whether or not to interpret Description as JSON or plain string
	/// </summary>
	public bool AsJson { get; set; }
}
