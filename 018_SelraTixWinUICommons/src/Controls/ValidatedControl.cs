using System.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace SelraTix.WinUI.Commons.Controls;

/// <summary>
/// A <see cref="ContentControl"/> with an <see cref="Errors"/> property that displays the validation errors
/// of the given <see cref="ValidationContext"/> and <see cref="ValidatedProperty"/>
/// </summary>
public class ValidatedControl : ContentControl
{
    /// <summary>
    /// Creates new ValidatedControl
    /// </summary>
    public ValidatedControl()
    {
        Loaded += ValidatedControl_Loaded;
        Unloaded += ValidatedControl_Unloaded;
    }

    /// <summary>
    /// The object providing the validation errors, expected to implement <see cref="INotifyDataErrorInfo"/>
    /// </summary>
    public object ValidationContext
    {
        get => GetValue(ValidationContextProperty);
        set => SetValue(ValidationContextProperty, value);
    }

    /// <summary>
    /// The name of the property whose errors are displayed
    /// </summary>
    public string ValidatedProperty
    {
        get => (string)GetValue(ValidatedPropertyProperty);
        set => SetValue(ValidatedPropertyProperty, value);
    }

    /// <summary>
    /// The validation errors of <see cref="ValidatedProperty"/>, one per line
    /// </summary>
    public string Errors
    {
        get => (string)GetValue(ErrorsProperty);
        set => SetValue(ErrorsProperty, value);
    }

    /// <summary>
    /// The template used for displaying the validation errors
    /// </summary>
    public ControlTemplate ValidationTemplate
    {
        get => (ControlTemplate)GetValue(ValidationTemplateProperty);
        set => SetValue(ValidationTemplateProperty, value);
    }

    /// <summary>
    /// The <see cref="DependencyProperty"/> for <see cref="ValidationContext"/>
    /// </summary>
    public static readonly DependencyProperty ValidationContextProperty = DependencyProperty.Register(
        nameof(ValidationContext),
        typeof(object),
        typeof(ValidatedControl),
        new PropertyMetadata(default(object), OnValidationContextPropertyChanged));

    /// <summary>
    /// The <see cref="DependencyProperty"/> for <see cref="ValidatedProperty"/>
    /// </summary>
    public static readonly DependencyProperty ValidatedPropertyProperty = DependencyProperty.Register(
        nameof(ValidatedProperty),
        typeof(string),
        typeof(ValidatedControl),
        default);

    /// <summary>
    /// The <see cref="DependencyProperty"/> for <see cref="Errors"/>
    /// </summary>
    public static readonly DependencyProperty ErrorsProperty = DependencyProperty.Register(
        nameof(Errors),
        typeof(string),
        typeof(ValidatedControl),
        new PropertyMetadata(default(string), OnErrorsPropertyChanged));

    /// <summary>
    /// The <see cref="DependencyProperty"/> for <see cref="ValidationTemplate"/>
    /// </summary>
    public static readonly DependencyProperty ValidationTemplateProperty = DependencyProperty.Register(
        nameof(ValidationTemplate),
        typeof(ControlTemplate),
        typeof(ValidatedControl),
        default);

    /// <summary>
    /// Loaded can run more than once for the same control, so the handler is removed before it is
    /// added again to avoid duplicate subscriptions.
    /// </summary>
    private static void ValidatedControl_Loaded(object sender, RoutedEventArgs e)
    {
        var control = (ValidatedControl)sender;

        // Reset subscription
        UnsubscribeFromErrors(control);
        SubscribeToErrors(control);

        // This is needed if the Errors changed between Unloaded and Loaded
        TryGoToErrorsState(control);
    }

    private static void ValidatedControl_Unloaded(object sender, RoutedEventArgs e)
    {
        // Sometimes, the control can be unloaded then loaded immediately, preserving the templates and state
        // If we unload errors in that kind of situation, everything will be reset
        // So here we ignore the request if the control is loaded
        var control = (ValidatedControl)sender;
        // IsLoaded is true when Loaded already ran again before this Unloaded arrived;
        // unsubscribing then would drop the live subscription.
        if (control.IsLoaded)
        {
            return;
        }

        UnsubscribeFromErrors(control);
    }

    private static void OnValidationContextPropertyChanged(DependencyObject sender,
        DependencyPropertyChangedEventArgs args)
    {
        var control = (ValidatedControl)sender;
        // The old context must be passed explicitly because ValidationContext already holds the
        // new value here.
        UnsubscribeFromErrors(control, args.OldValue);
        SubscribeToErrors(control);
    }

    private static void SubscribeToErrors(ValidatedControl control)
    {
        // Without a property name there is nothing to filter on, so no subscription is made and
        // Errors keeps its current value.
        if (string.IsNullOrEmpty(control.ValidatedProperty))
        {
            return;
        }

        if (control.ValidationContext is INotifyDataErrorInfo validationContext)
        {
            validationContext.ErrorsChanged += control.OnErrorsChanged;
            // Errors is filled immediately so errors that existed before subscribing are shown
            // without waiting for ErrorsChanged.
            control.SetValue(ErrorsProperty, ErrorsToString(validationContext.GetErrors(control.ValidatedProperty)));
        }
        else
        {
            // A context that does not implement INotifyDataErrorInfo clears any errors shown for a
            // previous context.
            control.SetValue(ErrorsProperty, null);
        }
    }

    private static void UnsubscribeFromErrors(ValidatedControl control, object validationContext = null)
    {
        // A null argument means the current ValidationContext; an old value that was null also
        // falls back to it, and removing an unattached handler does nothing.
        if (validationContext is null)
        {
            validationContext = control.ValidationContext;
        }

        if (validationContext is INotifyDataErrorInfo context)
        {
            context.ErrorsChanged -= control.OnErrorsChanged;
        }
    }

    private static void OnErrorsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        TryGoToErrorsState((ValidatedControl)sender);
    }

    private static void TryGoToErrorsState(ValidatedControl control)
    {
        // An empty or null Errors both select Normal; transitions are not animated.
        VisualStateManager.GoToState(control, control.Errors?.Length > 0 ? "HasErrors" : "Normal", false);
    }

    private static string ErrorsToString(System.Collections.IEnumerable errors)
    {
        // Only ValidationResult items are shown; object-level results and other item types such as
        // plain strings are dropped.
        var messages = errors
            .OfType<System.ComponentModel.DataAnnotations.ValidationResult>()
            .Where(vr => vr is not Validation.ObjectValidationResult)
            .Select(vr => vr.ErrorMessage)
            .ToList();
        // No messages gives null rather than an empty string, so Errors stays null; two messages
        // "A" and "B" become "A\r\nB".
        return messages.Count <= 0 ? null : string.Join("\r\n", messages);
    }

    private void OnErrorsChanged(object sender, DataErrorsChangedEventArgs args)
    {
        var validationContext = (INotifyDataErrorInfo)sender;
        // ErrorsChanged fires for every property of the context, so only changes to
        // ValidatedProperty update this control.
        if (args.PropertyName == ValidatedProperty)
        {
            var errors = ErrorsToString(validationContext.GetErrors(ValidatedProperty));
            SetValue(ErrorsProperty, errors);
        }
    }
}
