/*
 * Extends the MVVM toolkit's ObservableValidator so that a parent re-validates a property whenever
 * a child held in it reports changed errors. Reflection finds private instance fields marked with
 * ValidAttribute. Their values, either single ObservableValidatorExt instances or enumerables of
 * them, get an ErrorsChanged handler stored on the child that calls ValidateProperty on the
 * parent. PropertyChanging and PropertyChanged detach handlers from the old value and attach them
 * to the new one. Validate walks the same fields recursively before validating the parent's own
 * properties.
 */
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SelraTix.WinUI.Commons.Validation;

public abstract class ObservableValidatorExt : ObservableValidator
{
    /// <summary>
    /// Passes an empty items dictionary to the base validation context and hooks its own change
    /// events, so that assigning a marked property rewires child handlers.
    /// </summary>
    public ObservableValidatorExt()
    : base(new Dictionary<object, object>())
    {
        PropertyChanging += ObservableValidatorExt_PropertyChanging;
        PropertyChanged += ObservableValidatorExt_PropertyChanged;
    }

    /// <summary>
    /// Holds the single handler a parent attached to this object's ErrorsChanged. A later
    /// subscription replaces the stored reference, so only the latest handler can be detached
    /// through it.
    /// </summary>
    public EventHandler<DataErrorsChangedEventArgs>? ErrorsChangedHandler { get; set; }

    /// <summary>
    /// Attaches handlers for the current values of marked fields. Values set without raising
    /// PropertyChanged are only covered by calling this.
    /// </summary>
    public void SubscribeToChildErrorsChangedEvents()
    {
        FieldInfo[] fields = GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (FieldInfo field in fields)
        {
            if (field.GetCustomAttribute<ValidAttribute>() != null)
            {
                SubscribeToChildErrorsChangedEvents(field);
            }
        }
    }

    /// <summary>
    /// Children are validated first, depth-first, so their HasErrors is current when
    /// ValidateAllProperties runs this object's ValidAttribute checks, which read it.
    /// </summary>
    public void Validate()
    {
        FieldInfo[] fields = GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (FieldInfo field in fields)
        {
            if (field.GetCustomAttribute<ValidAttribute>() != null)
            {
                var value = field.GetValue(this);

                if (value is IEnumerable enumerable)
                {
                    foreach (var item in enumerable)
                    {
                        if (item is ObservableValidatorExt itemObservableValidatorExt)
                        {
                            itemObservableValidatorExt.Validate();
                        }
                    }
                }
                else
                {
                    if (value is ObservableValidatorExt observableValidatorExt)
                    {
                        observableValidatorExt.Validate();
                    }
                }
            }
        }
        ValidateAllProperties();
    }

    private void ObservableValidatorExt_PropertyChanging(object? sender, PropertyChangingEventArgs e)
    {
        // A null or empty name, as sent when all properties change, yields no field, so nothing is
        // detached.
        FieldInfo? field = FindFieldByPropertyName(e.PropertyName!);
        if (field == null) return;
        // This runs before the backing field changes, so the handlers removed belong to the old
        // value.
        UnsubscribeToChildErrorChangedEvents(field);
    }

    private void ObservableValidatorExt_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        FieldInfo? field = FindFieldByPropertyName(e.PropertyName!);
        if (field == null) return;
        // This runs after assignment, so the new value is the one that gets handlers.
        SubscribeToChildErrorsChangedEvents(field);
    }

    private void SubscribeToChildErrorsChangedEvents(FieldInfo field)
    {
        var value = field.GetValue(this);
        // Turns the field name into the property name given to ValidateProperty; for example,
        // _items becomes Items.
        string propertyName = field.Name.TrimStart('_');
        propertyName = propertyName.First().ToString().ToUpper() + propertyName[1..];

        // Only items present in the enumerable now are subscribed, since it is walked once here.
        if (value is IEnumerable enumerable)
        {
            foreach (var item in enumerable)
            {
                if (item is ObservableValidatorExt itemObservableValidatorExt)
                {
                    itemObservableValidatorExt.ErrorsChangedHandler = (o2, e2) =>
                    {
                        // Uses the field value captured at subscription time to re-run this
                        // property's validation, including its ValidAttribute, whenever a child's
                        // errors change.
                        ValidateProperty(value, propertyName);
                    };
                    itemObservableValidatorExt.ErrorsChanged += itemObservableValidatorExt.ErrorsChangedHandler;
                }
            }
        }
        else
        {
            if (value is ObservableValidatorExt observableValidatorExt)
            {
                observableValidatorExt.ErrorsChangedHandler = (o2, e2) =>
                {
                    ValidateProperty(value, propertyName);
                };
                observableValidatorExt.ErrorsChanged += observableValidatorExt.ErrorsChangedHandler;
            }
        }
    }

    private void UnsubscribeToChildErrorChangedEvents(FieldInfo field)
    {
        var value = field.GetValue(this);

        if (value is IEnumerable enumerable)
        {
            foreach (var item in enumerable)
            {
                if (item is ObservableValidatorExt itemObservableValidatorExt)
                {
                    // Clears the stored handler after removing it, so a later subscription starts
                    // fresh.
                    itemObservableValidatorExt.ErrorsChanged -= itemObservableValidatorExt.ErrorsChangedHandler;
                    itemObservableValidatorExt.ErrorsChangedHandler = null;
                }
            }
        }
        else
        {
            if (value is ObservableValidatorExt observableValidatorExt)
            {
                observableValidatorExt.ErrorsChanged -= observableValidatorExt.ErrorsChangedHandler;
                observableValidatorExt.ErrorsChangedHandler = null;
            }
        }
    }

    private FieldInfo? FindFieldByPropertyName(string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName)) return null;
        // Maps a property name to its backing field, for example Items to _items. The field is
        // returned only if it carries ValidAttribute, so other properties are ignored.
        FieldInfo? field = GetType().GetField("_" + propertyName.First().ToString().ToLower() + propertyName[1..], BindingFlags.NonPublic | BindingFlags.Instance);
        return field?.GetCustomAttribute<ValidAttribute>() != null ? field : null;
    }
}
