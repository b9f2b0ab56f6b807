/*
 * Builds a read-only card from the public properties of its data context that carry
 * DataCardMetadataAttribute. Each such property becomes a labeled, validated display bound one-way
 * to the value, with booleans shown as On/Off and password values masked. A property marked Unwrap
 * gets a nested panel whose data context follows the property value, and that panel is filled by
 * the same recursive walk. Each panel rebuilds its rows whenever its data context changes.
 */
#region Usings
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using SelraTix.Commons;
using System;
using System.Reflection;
using System.Windows.Input;
using Microsoft.UI.Xaml.Controls.Primitives;
#endregion

namespace SelraTix.WinUI.Commons.Controls;

public class DataCard : ContentControl
{
    /// <summary>
    /// Holds the card's edit command; the members shown here only store it.
    /// </summary>
    public static readonly DependencyProperty EditCommandProperty
        = DependencyProperty.RegisterAttached(nameof(EditCommand), typeof(ICommand), typeof(DataCard), new PropertyMetadata(default(ICommand)));
    public ICommand EditCommand
    {
        get { return (ICommand)GetValue(EditCommandProperty); }
        set { SetValue(EditCommandProperty, value); }
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // The template must contain a StackPanel named PART_DataDisplayControlPanel, and that
        // panel's data context decides what is generated.
        var mainPanel = GetTemplateChild("PART_DataDisplayControlPanel") as StackPanel;
        // The handler rebuilds the rows when a new object arrives, and the direct call that
        // follows covers the context already present.
        mainPanel.DataContextChanged += (o, e) =>
        {
            GenerateForDataContext(mainPanel);
        };
        GenerateForDataContext(mainPanel);
    }

    private static void GenerateForDataContext(StackPanel parentPanel)
    {
        // Clearing first keeps a rebuild from stacking duplicate rows, and a null context leaves
        // the panel empty.
        parentPanel.Children.Clear();
        if (parentPanel.DataContext is null)
        {
            return;
        }

        var properties = parentPanel.DataContext.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        foreach (var property in properties)
        {
            var metadata = property.GetCustomAttribute<DataCardMetadataAttribute>();
            if (metadata is not null)
            {
                if (metadata.Unwrap)
                {
                    // For an unwrapped Owner with DisplayMemberPath Name, a summary row binds to
                    // Owner.Name and is typed as string, so it gets no converter.
                    if (metadata.DisplayMemberPath.IsNotEmpty())
                    {
                        GenerateForProperty(parentPanel, metadata, $"{property.Name}.{metadata.DisplayMemberPath}", typeof(string));
                    }

                    var unwrappedContentPanel = new StackPanel();
                    // Binding the nested panel's data context to the property makes the recursive
                    // call bind child rows relative to that object.
                    var bs = new Binding { Path = new PropertyPath(property.Name), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                    unwrappedContentPanel.SetBinding(FrameworkElement.DataContextProperty, bs);
                    unwrappedContentPanel.DataContextChanged += (o, e) =>
                    {
                        GenerateForDataContext(unwrappedContentPanel);
                    };
                    GenerateForDataContext(unwrappedContentPanel);
                    parentPanel.Children.Add(unwrappedContentPanel);
                }
                else
                {
                    GenerateForProperty(parentPanel, metadata, property.Name, property.PropertyType);
                }
            }
        }
    }

    private static void GenerateForProperty(StackPanel parentPanel, DataCardMetadataAttribute metadata, string propertyName, Type propertyType)
    {
        var displayControl = new DataDisplayControl() { Label = metadata.Name };
        IValueConverter converter = null;
        // The bool check comes first, so a bool property marked Password still shows On or Off
        // rather than a mask.
        if (propertyType == typeof(bool)) converter = BooleanOnOffConverter.Default;
        else if (metadata.Password) converter = PasswordMaskingConverter.Default;

        // Create display control
        var display = new ValidatedControl
        {
            ValidatedProperty = propertyName,
            ValidationContext = parentPanel.DataContext,
            Style = Microsoft.UI.Xaml.Application.Current.Resources["ValidatedHeaderStyle"] as Style
        };

        // The binding is one-way because the card only displays values and never writes them back
        // to the source.
        var bs = new Binding { Path = new PropertyPath(propertyName), Mode = BindingMode.OneWay, Converter = converter, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
        displayControl.SetBinding(DataDisplayControl.TextProperty, bs);
        display.Content = displayControl;

        parentPanel.Children.Add(display);
    }

    /// <summary>
    /// Turns the bound bool into the text On or Off; the one-way binding only calls the forward
    /// direction.
    /// </summary>
    private class BooleanOnOffConverter : IValueConverter
    {
        public static readonly BooleanOnOffConverter Default = new BooleanOnOffConverter();
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if ((bool)value)
            {
                return "On";
            }
            return "Off";
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns a dash for a null or empty value and a fixed run of dots for anything else, so the
    /// length of the value is not shown.
    /// </summary>
    private class PasswordMaskingConverter : IValueConverter
    {
        public static readonly PasswordMaskingConverter Default = new PasswordMaskingConverter();
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is null || (value is string stringValue && string.IsNullOrEmpty(stringValue)))
            {
                return "-";
            }
            return "••••••••••••";
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

/// <summary>
/// Marks the properties that DataCard and DataCardEditDialog display and edit; when applied to a
/// class, its Name and EditDialogWidth set the edit dialog's title and width.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
public class DataCardMetadataAttribute : Attribute
{
    public string Name { get; set; }
    public string Description { get; set; }
    public string DescriptionProperty { get; set; }
    public bool Browsable { get; set; }
    public string BrowsableCommand { get; set; }
    public string SanitizeInput { get; set; }
    public double EditDialogWidth { get; set; } = 700;
    public bool Unwrap { get; set; }
    public string ItemSource { get; set; }
    public string SelectedValuePath { get => field; }
    public string DisplayMemberPath { get; set; }
    public bool Password { get; set; } = false;
    public bool IsEditable { get; set; } = true;
}
