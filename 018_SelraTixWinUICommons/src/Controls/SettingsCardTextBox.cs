/*
 * Shows a labelled text value inside a SettingsCard, with an edit button that opens a dialog to
 * change it. OnApplyTemplate wires the template's edit button to EditCommand, or to the generated
 * DefaultEditCommand when none is bound. When VariableMaxWidth is positive and the parent is a
 * SettingsCard, it also ties the template's root grid width to the parent card's width. The
 * default edit copies Label and Text into the dialog and writes the text back only when the user
 * saves.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.WinUI.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SelraTix.WinUI.Commons.Controls;

public partial class SettingsCardTextBox : Microsoft.UI.Xaml.Controls.Control
{
    /// <summary>
    /// Both fields are set only in OnApplyTemplate. The SizeChanged handler is subscribed only
    /// after both were found, so it never sees them null.
    /// </summary>
    Grid _rootGrid;
    ContentPresenter _settingsCardContentPresenter;

    public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached("Text", typeof(string), typeof(SettingsCardTextBox), null);
    public static readonly DependencyProperty LabelProperty = DependencyProperty.RegisterAttached("Label", typeof(string), typeof(SettingsCardTextBox), null);
    public static readonly DependencyProperty EditCommandProperty = DependencyProperty.RegisterAttached("EditCommand", typeof(ICommand), typeof(SettingsCardTextBox), null);
    public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.RegisterAttached("AcceptsReturn", typeof(bool), typeof(SettingsCardTextBox), null);
    /// <summary>
    /// Fraction of the parent card's width given to the root grid, e.g. 0.4. Resizing is enabled
    /// only for values above zero.
    /// </summary>
    public static readonly DependencyProperty VariableMaxWidthProperty = DependencyProperty.RegisterAttached("VariableMaxWidth", typeof(double), typeof(SettingsCardTextBox), null);
    /// <summary>
    /// The NaN default is passed on unchanged to DialogHelper.SetWidth when no width is set.
    /// </summary>
    public static readonly DependencyProperty DialogWidthProperty = DependencyProperty.RegisterAttached("DialogWidth", typeof(double), typeof(SettingsCardTextBox), new PropertyMetadata(double.NaN));

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public ICommand EditCommand
    {
        get => (ICommand)GetValue(EditCommandProperty);
        set => SetValue(EditCommandProperty, value);
    }

    public bool AcceptsReturn
    {
        get => (bool)GetValue(AcceptsReturnProperty);
        set => SetValue(AcceptsReturnProperty, value);
    }

    public double VariableMaxWidth
    {
        get => (double)GetValue(VariableMaxWidthProperty);
        set => SetValue(VariableMaxWidthProperty, value);
    }

    public double DialogWidth
    {
        get => (double)GetValue(DialogWidthProperty);
        set => SetValue(DialogWidthProperty, value);
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // get references to the parts
        var editButton = GetTemplateChild("PART_EditButton") as Button;



        // wire up events
        if (editButton != null)
        {
            // With multi-line text, the edit button is pinned to the top edge.
            if (AcceptsReturn)
            {
                editButton.VerticalAlignment = VerticalAlignment.Top;
            }

            // DefaultEditCommand is generated from DefaultEdit by the RelayCommand attribute. The
            // choice is made once per template application, so a later change to EditCommand is
            // not picked up until the template is applied again.
            editButton.Command = EditCommand ?? DefaultEditCommand;
        }


        // This needs to go after setting the edit button's command property 
        // because the EditCommadn can be null 
        // and the DefaultEditCommand will only be referenced when accessing the property
        if (Parent is SettingsCard parentSettingsCard)
        {
            if (VariableMaxWidth > 0)
            {
                _rootGrid = GetTemplateChild("PART_RootGrid") as Grid;
                // The card's own ContentPresenter is found by its template part name so that its
                // grid row can be checked whenever the card resizes.
                _settingsCardContentPresenter = VisualTreeHelpers.FindChild<ContentPresenter>(parentSettingsCard, (ContentPresenter cp) => { return cp.Name == "PART_ContentPresenter"; });
                if (_rootGrid != null && _settingsCardContentPresenter != null)
                {
                    parentSettingsCard.SizeChanged += SettingsCardTextBox_SizeChanged;
                }
            }
        }
    }

    /// <summary>
    /// When the card has moved its content below the header (row greater than 0), the grid may take
    /// the full width. Otherwise MaxWidth follows the card, e.g. an 800-wide card with
    /// VariableMaxWidth 0.4 gives a MaxWidth of 320.
    /// </summary>
    private void SettingsCardTextBox_SizeChanged(object sender, Microsoft.UI.Xaml.SizeChangedEventArgs e)
    {
        if(Grid.GetRow(_settingsCardContentPresenter) > 0)
        {
            // make the width unbounded because we are on a new line
            _rootGrid.MaxWidth = double.PositiveInfinity;
        }
        else
        {
            // Set to a percentage of the size of the settings card 
            var width = e.NewSize.Width * VariableMaxWidth;
            _rootGrid.MaxWidth = width;
        }
    }

    [RelayCommand]
    private async Task DefaultEdit()
    {
        // Resolved from the CommunityToolkit IoC container, so an IDialogManager must be
        // registered there before the default edit runs.
        var dialogManager = Ioc.Default.GetService<IDialogManager>();
        var dialog = new SettingsCardTextBoxEditingDialog();
        if (AcceptsReturn)
        {
            dialog.Value.AcceptsReturn = AcceptsReturn;
            dialog.Value.TextWrapping = TextWrapping.Wrap;
        }

        dialog.Label.Text = Label;
        dialog.Value.Text = Text;

        // ToTitleCase capitalises each word of the label, e.g. "display name" gives the title
        // "Edit Display Name".
        DialogHelper.SetTitle(dialog, $"Edit {CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Label)}");
        DialogHelper.SetPrimaryButtonText(dialog, "Save");
        DialogHelper.SetCloseButtonText(dialog, "Close");
        DialogHelper.SetWidth(dialog, DialogWidth);
        var result = await dialogManager.ShowDialogAsync(dialog);

        // Any other result, such as Close, discards the dialog edits and leaves Text unchanged.
        if (result == ContentDialogResult.Primary)
        {
            Text = dialog.Value.Text;
        }
    }
}
