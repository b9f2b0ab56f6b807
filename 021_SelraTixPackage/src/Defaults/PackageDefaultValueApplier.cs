using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;

using SelraTix.Commons;

namespace SelraTix.Package.Defaults;

public interface IPackageDefaultValueApplier
{
	void Apply(BasePackage package);
}

public class PackageDefaultValueApplier : IPackageDefaultValueApplier
{
	/// <summary>
	/// The package is both the root being defaulted and the context passed to every provider.
	/// </summary>
	public void Apply(BasePackage package)
	{
		Apply(package, package);
	}

	/// <summary>
	/// Apply defaults
	/// </summary>
	/// <param name="package">Package being defaulted - required for DefaultValueProviders</param>
	/// <param name="currentObject">Object to apply defaults to</param>
	private void Apply(BasePackage package, object currentObject)
	{
		foreach (PropertyInfo prop in currentObject.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			var propValue = prop.GetValue(currentObject);

			if (prop.GetCustomAttribute(typeof(DefaultValueAttribute)) is DefaultValueAttribute defaultValueAttribute)
			{
				// Only null values, and empty strings where the attribute allows it, are replaced;
				// set values are kept.
				if (propValue == null || (propValue is string propValueString && propValueString.IsEmpty() && defaultValueAttribute.DefaultEmptyString))
				{
					ApplyDefaultValue(package, prop, currentObject, defaultValueAttribute);
				}
			}

			// propValue was read before the default was applied, so a freshly defaulted value is
			// not walked here; defaulted objects are walked in ApplyDefaultValue.
			if (propValue == null)
			{
				continue;
			}

			// Strings are IEnumerable, but their chars are not in a SelraTix.Package namespace, so
			// they are skipped.
			if (propValue is IEnumerable propValueAsIEnum)
			{
				foreach (var childItem in propValueAsIEnum)
				{
					//No point in adding tasks for default items that are not instantiated
					ScheduleForDefaulting(package, childItem);
				}
			}
			else if (propValue is EnumString)
			{
				continue;
			}
			else if (propValue.GetType().Namespace?.StartsWith("SelraTix.Package") == true)
			{
				//No point in adding tasks for default items that are not instantiated
				ScheduleForDefaulting(package, propValue);
			}
		}
	}

	private void ApplyDefaultValue(BasePackage package, PropertyInfo prop, object currentObject, DefaultValueAttribute defaultValueAttribute)
	{
		if (defaultValueAttribute.DefaultValue is Type propType)
		{
			if (typeof(IDefaultValueProvider).IsAssignableFrom(propType))
			{
				var propertyValueProvider = (IDefaultValueProvider)Activator.CreateInstance(propType);

				// The provider is given the owning object, not the property value.
				var providedValue = propertyValueProvider.Provide(package, currentObject);
				prop.SetValue(currentObject, providedValue);

				if (providedValue != null)
				{
					ScheduleForDefaulting(package, providedValue);
				}
			}
			else
			{
				var newObject = Activator.CreateInstance(propType);

				prop.SetValue(currentObject, newObject);

				// A created object has defaults applied to it at once because the outer walk does
				// not revisit it.
				Apply(package, newObject);
			}
		}
		else
		{
			//Will throw an exception here if defaultValueAttribute.DefaultValue is not of an accepted type for a property value, like String.
			prop.SetValue(currentObject, defaultValueAttribute.DefaultValue);
		}
	}

	private void ScheduleForDefaulting(BasePackage package, object item)
	{
		if (item is EnumString)
		{
			return;
		}

		if (item.GetType().Namespace?.StartsWith("SelraTix.Package") == true)
		{
			Apply(package, item);
		}
	}
}
