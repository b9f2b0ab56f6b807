/*
 * Extends the toolkit's ObservableValidator so child view models stored in fields marked with
 * ValidAttribute take part in validation. Validate walks those fields, validates each child
 * recursively, then validates this object's own properties. When a property changes, its backing
 * field is found by naming convention. If that field is marked and holds a child validator, the
 * child's ErrorsChanged re-validates the property on the parent, so ValidAttribute sees the
 * child's current HasErrors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace SelraTix.WPF.Commons.Validation
{
    public abstract class ObservableValidatorExt : CommunityToolkit.Mvvm.ComponentModel.ObservableValidator
    {
        /// <summary>
        /// The empty dictionary is passed to the base as the items of the validation context.
        /// </summary>
        public ObservableValidatorExt() : base(new Dictionary<object, object>())
        {
            this.PropertyChanged += ObservableValidatorExt_PropertyChanged;
        }

        public void Validate()
        {
            // Only instance fields visible on the runtime type are scanned, so private fields
            // declared in base classes are not included.
            foreach (var field in this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var attribute = field.GetCustomAttribute(typeof(ValidAttribute));
                if (attribute != null)
                {
                    if (field.GetValue(this) is ObservableValidatorExt validator)
                    {
                        validator.Validate();
                    }
                }
            }
            // Children are validated first so their HasErrors is current when this object's
            // ValidAttribute properties are checked.
            base.ValidateAllProperties();
        }

        private void ObservableValidatorExt_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // The field name is an underscore, the lower-cased first letter and the rest of the
            // property name. Example: "Address" becomes "_address".
            var field = this.GetType().GetField($"_{e.PropertyName.First().ToString().ToLower()}{e.PropertyName.Substring(1)}", BindingFlags.NonPublic | BindingFlags.Instance);

            if (field == null || field.GetCustomAttribute(typeof(ValidAttribute)) == null)
            {
                return;
            }

            var value = field.GetValue(sender);
            if (value is not ObservableValidatorExt validator)
            {
                return;
            }

            // Subscribes to the child held in the field when the property changed, re-validating
            // the parent property under the same name.
            validator.ErrorsChanged += (o2, e2) => base.ValidateProperty(validator, e.PropertyName);
        }
    }
}
