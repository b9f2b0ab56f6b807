/*
 * Adds attribute-driven validation to NotifyDataErrorInfoSupport. The constructor indexes
 * PropertyValidatorAttribute instances from the public properties by the property name each
 * attribute names. Validate, ValidateProperty and SetProperty then run those validators and record
 * failures through AddError.
 */
namespace SelraTix.Presentation;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using SelraTix.Commons;

public abstract class NotifyDataErrorInfoSupport2 : NotifyDataErrorInfoSupport, INotifyDataErrorInfo
{
    private readonly IDictionary<string, IEnumerable<PropertyValidatorAttribute>> propertiesWithValidators = new Dictionary<string, IEnumerable<PropertyValidatorAttribute>>(); // Key is property name.

    /// <summary>
    /// Attributes are grouped by their Property value, not by the property they decorate, so an
    /// attribute may target a different property than the one it sits on.
    /// </summary>
    public NotifyDataErrorInfoSupport2()
    {
        // Create lookup for all properties with validators.
        GetType()
            .GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .SelectMany(p => p.GetCustomAttributes(typeof(PropertyValidatorAttribute), false).Cast<PropertyValidatorAttribute>())
            .GroupBy(p => p.Property)
            .ForEach(group => this.propertiesWithValidators[group.Key] = group);
    }

    public void Validate()
    {
        // Every error is cleared first and then every validator runs, so one property can collect
        // several errors. Each check creates a fresh validator through its parameterless
        // constructor and reads the current value by reflection.
        this.ClearErrors();
        foreach (PropertyValidatorAttribute propertyValidator in this.propertiesWithValidators.Values.SelectMany(prop => prop))
        {
            if (!((IPropertyValidator)Activator.CreateInstance(propertyValidator.Validator)).Validate(this, GetType().GetProperty(propertyValidator.Property).GetValue(this)))
            {
                this.AddError(propertyValidator.Property, propertyValidator.Error);
            }
        }
    }

    public void ValidateProperty(string propertyName)
    {
        if (this.propertiesWithValidators.TryGetValue(propertyName, out IEnumerable<PropertyValidatorAttribute> property))
        {
            // Unlike Validate, this stops at the first failing validator and so adds at most one
            // error; names without validators are ignored.
            this.RemoveError(propertyName);
            foreach (PropertyValidatorAttribute propertyValidator in property)
            {
                if (!((IPropertyValidator)Activator.CreateInstance(propertyValidator.Validator)).Validate(this, GetType().GetProperty(propertyValidator.Property).GetValue(this)))
                {
                    this.AddError(propertyValidator.Property, propertyValidator.Error);
                    return;
                }
            }
        }
    }

    protected override void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (this.propertiesWithValidators.TryGetValue(propertyName, out IEnumerable<PropertyValidatorAttribute> property))
        {
            this.RemoveError(propertyName);
            foreach (PropertyValidatorAttribute propertyValidator in property)
            {
                // The incoming value is validated before it is stored, not the field's current
                // value.
                if (!((IPropertyValidator)Activator.CreateInstance(propertyValidator.Validator)).Validate(this, value))
                {
                    this.AddError(propertyName, propertyValidator.Error);
                    // With UpdateSourceOnError the error is kept and the value is still stored and
                    // PropertyChanged raised. Otherwise the exception leaves the field unchanged
                    // and raises no notification.
                    if (propertyValidator.UpdateSourceOnError)
                    {
                        break;
                    }

                    throw new ValidationException(propertyValidator.Error);
                }
            }
        }

        field = value;
        this.OnPropertyChanged(propertyName);
    }
}
