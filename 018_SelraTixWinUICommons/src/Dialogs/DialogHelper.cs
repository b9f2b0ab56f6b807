/*
 * Stores dialog settings as attached properties that can be set on any DependencyObject, such as
 * an element declared in XAML. Each setting is a registered DependencyProperty with a static
 * Get/Set pair, and both halves simply delegate to the element's GetValue and SetValue. The values
 * therefore live in each element's own property store, and this class keeps no state of its own.
 * Reference-typed settings default to null, the two sizes to NaN, and the two flags to false and
 * true.
 */
using Microsoft.UI.Xaml;
using System.Windows.Input;

namespace SelraTix.WinUI.Commons.Dialogs;

public class DialogHelper
{


    /// <summary>
    /// Registered with null metadata, so GetTitle returns null for an element that never set a
    /// Title.
    /// </summary>
    public static readonly DependencyProperty TitleProperty =
    DependencyProperty.RegisterAttached("Title", typeof(string), typeof(DialogHelper), null);

    public static string GetTitle(DependencyObject element)
    {
        // The cast is a reference conversion, so an unset value comes back as null rather than
        // throwing.
        return (string)element.GetValue(TitleProperty);
    }

    public static void SetTitle(DependencyObject element, string value)
    {
        element.SetValue(TitleProperty, value);
    }





    /// <summary>
    /// NaN is the default XAML uses for an unset FrameworkElement.Width, so callers can test
    /// double.IsNaN to tell "no size given" from an explicit size. It also means the unboxing cast
    /// in GetWidth always finds a double, even when nothing has been set.
    /// </summary>
    public static readonly DependencyProperty WidthProperty =
    DependencyProperty.RegisterAttached("Width", typeof(double), typeof(DialogHelper), new PropertyMetadata(double.NaN));

    public static double GetWidth(DependencyObject element)
    {
        return (double)element.GetValue(WidthProperty);
    }

    public static void SetWidth(DependencyObject element, double value)
    {
        element.SetValue(WidthProperty, value);
    }




    /// <summary>
    /// Uses the same NaN default as WidthProperty, for the same reasons.
    /// </summary>
    public static readonly DependencyProperty HeightProperty =
    DependencyProperty.RegisterAttached("Height", typeof(double), typeof(DialogHelper), new PropertyMetadata(double.NaN));

    public static double GetHeight(DependencyObject element)
    {
        return (double)element.GetValue(HeightProperty);
    }

    public static void SetHeight(DependencyObject element, double value)
    {
        element.SetValue(HeightProperty, value);
    }





    public static readonly DependencyProperty PrimaryButtonTextProperty =
    DependencyProperty.RegisterAttached("PrimaryButtonText", typeof(string), typeof(DialogHelper), null);


    public static string GetPrimaryButtonText(DependencyObject element)
    {
        return (string)element.GetValue(PrimaryButtonTextProperty);
    }

    public static void SetPrimaryButtonText(DependencyObject element, string value)
    {
        element.SetValue(PrimaryButtonTextProperty, value);
    }




    /// <summary>
    /// Holds any ICommand. Nothing here invokes it or checks CanExecute, and an unset value reads
    /// as null.
    /// </summary>
    public static readonly DependencyProperty PrimaryButtonCommandProperty =
   DependencyProperty.RegisterAttached("PrimaryButtonCommand", typeof(ICommand), typeof(DialogHelper), null);


    public static ICommand GetPrimaryButtonCommand(DependencyObject element)
    {
        return (ICommand)element.GetValue(PrimaryButtonCommandProperty);
    }

    public static void SetPrimaryButtonCommand(DependencyObject element, ICommand value)
    {
        element.SetValue(PrimaryButtonCommandProperty, value);
    }




    /// <summary>
    /// Defaults to false, so GetDoNotCloseOnPrimaryButtonClick returns false for any element that
    /// never sets it.
    /// </summary>
    public static readonly DependencyProperty DoNotCloseOnPrimaryButtonClickProperty =
   DependencyProperty.RegisterAttached("DoNotCloseOnPrimaryButtonClick", typeof(bool), typeof(DialogHelper), new PropertyMetadata(false));


    public static bool GetDoNotCloseOnPrimaryButtonClick(DependencyObject element)
    {
        return (bool)element.GetValue(DoNotCloseOnPrimaryButtonClickProperty);
    }

    public static void SetDoNotCloseOnPrimaryButtonClick(DependencyObject element, bool value)
    {
        element.SetValue(DoNotCloseOnPrimaryButtonClickProperty, value);
    }

    /// <summary>
    /// Registered with null metadata like TitleProperty, so an unset value reads as null.
    /// </summary>
    public static readonly DependencyProperty CloseButtonTextProperty =
   DependencyProperty.RegisterAttached("CloseButtonText", typeof(string), typeof(DialogHelper), null);


    public static string GetCloseButtonText(DependencyObject element)
    {
        return (string)element.GetValue(CloseButtonTextProperty);
    }

    public static void SetCloseButtonText(DependencyObject element, string value)
    {
        element.SetValue(CloseButtonTextProperty, value);
    }


    /// <summary>
    /// Like PrimaryButtonCommandProperty, this only stores the command and reads as null when
    /// unset.
    /// </summary>
    public static readonly DependencyProperty CloseButtonCommandProperty =
       DependencyProperty.RegisterAttached("CloseButtonCommand", typeof(ICommand), typeof(DialogHelper), null);


    public static ICommand GetCloseButtonCommand(DependencyObject element)
    {
        return (ICommand)element.GetValue(CloseButtonCommandProperty);
    }

    public static void SetCloseButtonCommand(DependencyObject element, ICommand value)
    {
        element.SetValue(CloseButtonCommandProperty, value);
    }



    /// <summary>
    /// Unlike DoNotCloseOnPrimaryButtonClick, this flag defaults to true, so GetCanUserClose
    /// returns true for any element that never sets it.
    /// </summary>
    public static readonly DependencyProperty CanUserCloseProperty =
       DependencyProperty.RegisterAttached("CanUserClose", typeof(bool), typeof(DialogHelper), new PropertyMetadata(defaultValue: true));


    public static bool GetCanUserClose(DependencyObject element)
    {
        return (bool)element.GetValue(CanUserCloseProperty);
    }

    public static void SetCanUserClose(DependencyObject element, bool value)
    {
        element.SetValue(CanUserCloseProperty, value);
    }

}
