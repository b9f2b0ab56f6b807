/*
 * Attribute types that mark package properties with a default, which PackageDefaultValueApplier
 * fills in when the property is unset. DefaultValueAttribute holds either a constant or a Type.
 * Each subclass is a parameterless shortcut that fixes one enum constant, so a property can be
 * marked without restating the value. The applier asks for DefaultValueAttribute, and
 * GetCustomAttribute also matches derived attribute types, so every subclass here is found by that
 * one lookup.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using SelraTix.Commons;

namespace SelraTix.Package.Defaults;

/// <summary>
/// Signifies that the property has a default value that will be applied by the packager
/// </summary>
public class DefaultValueAttribute(object defaultValue, bool defaultEmptyString = false) : Attribute
{
	/// <summary>
	/// A constant is assigned as it is. A Type that implements IDefaultValueProvider is created,
	/// and the result of its Provide call is assigned and then walked. Any other Type is created
	/// with its parameterless constructor and then defaulted itself.
	/// </summary>
	public object DefaultValue { get; } = defaultValue;

	/// <summary>
	/// When true, an empty string also counts as unset. Otherwise only null triggers the default,
	/// so "" stays "".
	/// </summary>
	public bool DefaultEmptyString { get; } = defaultEmptyString;
}

/// <summary>
/// Allows one default per member. Field is a permitted target, but the applier only enumerates
/// properties, so a field that carries this attribute is never filled.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultCompressionLevelAttribute : DefaultValueAttribute
{
	public DefaultCompressionLevelAttribute() : base(CompressionLevel.Normal)
	{
	}
}

/// <summary>
/// Declared without AttributeUsage, so it takes the framework default: any target, and one per
/// member.
/// </summary>
public class DefaultDigitalSignatureSourceAttribute : DefaultValueAttribute
{
	public DefaultDigitalSignatureSourceAttribute() : base(DigitalSignatureSource.Thumbprint)
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultMsiCustomActionSequenceEndOfExecution : DefaultValueAttribute
{
	/// <summary>
	/// Pairs with the StartOfExecution variant below; whichever one a property carries decides its
	/// default sequence value.
	/// </summary>
	public DefaultMsiCustomActionSequenceEndOfExecution() : base(MsiCustomActionSequence.EndOfExecution)
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultMsiCustomActionSequenceStartOfExecution : DefaultValueAttribute
{
	public DefaultMsiCustomActionSequenceStartOfExecution() : base(MsiCustomActionSequence.StartOfExecution)
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultMsiEnvVarOnInstallActionAttribute : DefaultValueAttribute
{
	public DefaultMsiEnvVarOnInstallActionAttribute() : base(MsiEnvVarOnInstallAction.CreateOrUpdate)
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultMsiEnvVarOnUninstallActionAttribute : DefaultValueAttribute
{
	public DefaultMsiEnvVarOnUninstallActionAttribute() : base(MsiEnvVarOnUninstallAction.Remove)
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultMsiEnvVarTypeAttribute : DefaultValueAttribute
{
	public DefaultMsiEnvVarTypeAttribute() : base(MsiEnvVarType.System)
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultMsiEnvVarValueActionAttribute : DefaultValueAttribute
{
	public DefaultMsiEnvVarValueActionAttribute() : base(MsiEnvVarValueAction.AppendEnd)
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultMsiIniFileValueActionAttribute : DefaultValueAttribute
{
	public DefaultMsiIniFileValueActionAttribute() : base(MsiIniFileValueAction.CreateOrUpdate)
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultMsiServiceErrorControlAttribute : DefaultValueAttribute
{
	public DefaultMsiServiceErrorControlAttribute() : base(MsiServiceErrorControl.Normal)
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultMsiServiceTypeAttribute : DefaultValueAttribute
{
	public DefaultMsiServiceTypeAttribute() : base(MsiServiceType.OwnProcess)
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultRegistryTypeAttribute : DefaultValueAttribute
{
	public DefaultRegistryTypeAttribute() : base(RegistryType.String)
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultServiceStartAccountAttribute : DefaultValueAttribute
{
	public DefaultServiceStartAccountAttribute() : base(ServiceStartAccount.LocalSystem)
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultServiceStartupTypeAttribute : DefaultValueAttribute
{
	public DefaultServiceStartupTypeAttribute() : base(ServiceStartupType.Auto)
	{
	}
}
