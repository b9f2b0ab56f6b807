namespace SelraTix.Presentation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Base of models and view models that validate: per-property error lists (INotifyDataErrorInfo)
    /// filled by the class's PropertyValidator attributes, keyed by each attribute's Property. The types it is built on
    /// follow it in this file (the plain project compiles this file alone from Presentation/, and
    /// MsixValidationModel there derives from it): IPropertyValidator, NotifyPropertyChangedSupport,
    /// PropertyValidatorAttribute and PropertyChangedExtensionEventArgs.
    /// </summary>
    public abstract class NotifyDataErrorInfoSupport : NotifyPropertyChangedSupport, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();
        private readonly ILookup<string, PropertyValidatorAttribute> validators;

        protected NotifyDataErrorInfoSupport()
        {
            validators = GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .SelectMany(p => p.GetCustomAttributes<PropertyValidatorAttribute>(true))
                .ToLookup(v => v.Property);
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => errors.Values.Any(list => list.Count > 0);

        /// <summary>
        /// Every recorded error, property by property.
        /// </summary>
        public IEnumerable<string> GetErrors()
        {
            return errors.Values.SelectMany(list => list).ToList();
        }

        public IEnumerable<string> GetErrors(string propertyName)
        {
            return propertyName != null && errors.TryGetValue(propertyName, out var list) ? list.ToList() : new List<string>();
        }

        IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName)
        {
            return GetErrors(propertyName);
        }

        /// <summary>
        /// Clears every error, then checks each validated property's current value.
        /// </summary>
        public void Validate()
        {
            ClearErrors();
            foreach (var propertyName in validators.Select(group => group.Key).ToList())
            {
                ValidateProperty(propertyName);
            }
        }

        /// <summary>
        /// Checks the property's current value; a name without validators only loses its errors.
        /// </summary>
        public void ValidateProperty(string propertyName)
        {
            var value = validators.Contains(propertyName) ? GetType().GetProperty(propertyName).GetValue(this) : null;
            ValidateValue(propertyName, value);
        }

        /// <summary>
        /// Stores the value and notifies when it passes the property's validators, or when the failing
        /// validator allows updating the source; the error is recorded either way.
        /// </summary>
        protected void SetPropertyWithValidaton<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (ValidateValue(propertyName, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }

        protected void SetPropertyWithValidaton<T>(Action<T> setter, T value, [CallerMemberName] string propertyName = null)
        {
            if (ValidateValue(propertyName, value))
            {
                setter(value);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// As above; the notification is a PropertyChangedExtensionEventArgs carrying both values.
        /// </summary>
        protected void SetPropertyWithValidaton<T>(Action<T> setter, T previousValue, T value, string propertyName)
        {
            if (ValidateValue(propertyName, value))
            {
                setter(value);
                RaisePropertyChanged(new PropertyChangedExtensionEventArgs<T>(propertyName, previousValue, value));
            }
        }

        protected void AddError(string propertyName, string error)
        {
            if (!errors.TryGetValue(propertyName, out var list))
            {
                list = new List<string>();
                errors[propertyName] = list;
            }

            if (!list.Contains(error))
            {
                list.Add(error);
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        protected void RemoveError(string propertyName)
        {
            if (propertyName != null && errors.Remove(propertyName))
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        public void ClearErrors()
        {
            foreach (var propertyName in errors.Keys.ToList())
            {
                RemoveError(propertyName);
            }
        }

        /// <summary>
        /// Replaces the property's errors with the first failing validator's; returns whether the value
        /// may be stored.
        /// </summary>
        private bool ValidateValue(string propertyName, object value)
        {
            RemoveError(propertyName);
            foreach (var validator in validators[propertyName ?? string.Empty])
            {
                if (!((IPropertyValidator)Activator.CreateInstance(validator.Validator, true)).Validate(this, value))
                {
                    AddError(propertyName, validator.Error);
                    return validator.UpdateSourceOnError;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Returns whether the value is valid; the sender is passed so errors can be reported through
    /// it. (035's Presentation/IPropertyValidator.cs, here with the class it validates.)
    /// </summary>
    public interface IPropertyValidator
    {
        bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate);
    }

    /// <summary>
    /// Base of bindable models: raises PropertyChanged by property name. SetProperty stores the value and
    /// notifies on every call, as NotifyDataErrorInfoSupport2's override does.
    /// </summary>
    public abstract class NotifyPropertyChangedSupport : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    /// <summary>
    /// Declares a validator for a property of a NotifyDataErrorInfoSupport. Property names the property
    /// whose value is checked; without it, the property the attribute sits on. Validator is an
    /// IPropertyValidator type with a parameterless constructor; Error is the message recorded when it
    /// fails; with UpdateSourceOnError the value is stored even though it failed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class PropertyValidatorAttribute : Attribute
    {
        public PropertyValidatorAttribute([CallerMemberName] string property = null)
        {
            Property = property;
        }

        public string Property { get; }

        public Type Validator { get; set; }

        public string Error { get; set; }

        public bool UpdateSourceOnError { get; set; }
    }

    /// <summary>
    /// PropertyChanged arguments that also carry the value before and after the change
    /// (NotifyDataErrorInfoSupport.SetPropertyWithValidaton with a previous value raises them).
    /// </summary>
    public class PropertyChangedExtensionEventArgs<T> : PropertyChangedEventArgs
    {
        public PropertyChangedExtensionEventArgs(string propertyName, T previousValue, T newValue)
            : base(propertyName)
        {
            PreviousValue = previousValue;
            NewValue = newValue;
        }

        public T PreviousValue { get; }

        public T NewValue { get; }
    }
}
