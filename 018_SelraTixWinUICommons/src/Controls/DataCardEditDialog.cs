/*
 * Builds an edit form for whatever object becomes the dialog's data context. It first sets the
 * host dialog's title, width, button texts, close guard and save command through DialogHelper,
 * then generates a label, an optional description and a validated editor for each property marked
 * with DataCardMetadataAttribute. The metadata and the property type decide the editor: a combo
 * box, password box, text box with optional sanitizing and browse button, or toggle switch. Every
 * editor binds two-way, so edits go straight into the object.
 */
#region Usings
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using SelraTix.WinUI.Commons.Dialogs;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using SelraTix.Commons;
#endregion

namespace SelraTix.WinUI.Commons.Controls;

public class DataCardEditDialog : ContentControl
{
    public DataCardEditDialog()
    {
        HorizontalContentAlignment = HorizontalAlignment.Stretch;
        // All content is built in the data context handler, so the dialog stays empty until a
        // context is assigned.
        DataContextChanged += DataCardEditDialog_DataContextChanged;
    }

    private static void SetBinding(FrameworkElement control, DependencyProperty dp, string propertyName)
    {
        // The PropertyChanged trigger writes each keystroke or toggle to the source at once
        // instead of waiting for focus to leave.
        var bs = new Binding { Path = new PropertyPath(propertyName), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
        control.SetBinding(dp, bs);
    }

    private static void GenerateContentFromDataContext(StackPanel parentPanel)
    {
        // Clearing first stops repeated context changes from stacking duplicate editors, and a
        // null context leaves the panel empty.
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
                    // With DisplayMemberPath set, the property itself also gets an editor, treated
                    // as string-typed, ahead of its nested fields.
                    if (metadata.DisplayMemberPath.IsNotEmpty())
                    {
                        GenerateContentFromProperty(parentPanel, property.Name, typeof(string), metadata);
                    }

                    var unwrappedContentPanel = new StackPanel();
                    // No generation call follows here, so the nested panel is filled only by the
                    // handler below once the binding sets its data context.
                    DataCardEditDialog.SetBinding(unwrappedContentPanel, FrameworkElement.DataContextProperty, property.Name);
                    unwrappedContentPanel.DataContextChanged += (o, e) =>
                    {
                        GenerateContentFromDataContext(unwrappedContentPanel);
                    };
                    parentPanel.Children.Add(unwrappedContentPanel);
                }
                else
                {
                    GenerateContentFromProperty(parentPanel, property.Name, property.PropertyType, metadata);
                }
            }
        }
    }

    private static void GenerateContentFromProperty(StackPanel parentPanel, string propertyName, Type propertyType, DataCardMetadataAttribute metadata)
    {
        var label = new TextBlock { Text = metadata.Name };
        parentPanel.Children.Add(label);

        // A DescriptionProperty path takes precedence over fixed Description text and binds the
        // description to the data, so it can change with the object.
        if (metadata.Description is not null || metadata?.DescriptionProperty is not null)
        {
            var descriptionText = new TextBlock
            {
                Margin = new Thickness(0, 2, 0, 0),
                Foreground = (Brush)Microsoft.UI.Xaml.Application.Current.Resources["TextFillColorSecondaryBrush"],
                TextWrapping = TextWrapping.Wrap,
            };
            if (metadata?.DescriptionProperty is not null)
            {
                SetBinding(descriptionText, TextBlock.TextProperty, metadata.DescriptionProperty);
            }
            else
            {
                descriptionText.Text = metadata.Description;
            }
            parentPanel.Children.Add(descriptionText);
        }

        var control = new ValidatedControl
        {
            Margin = new Thickness(0, 5, 0, 0),
            ValidatedProperty = propertyName,
            ValidationContext = parentPanel.DataContext
        };

        // Editors are chosen in this order: ItemSource, then Password, then string, then bool; any
        // other property type throws NotImplementedException carrying the type name.
        FrameworkElement content;
        if (metadata.ItemSource.IsNotEmpty())
        {
            var editor = new ComboBox
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                IsEditable = metadata.IsEditable,
            };
            SetBinding(editor, ItemsControl.ItemsSourceProperty, metadata.ItemSource);
            if (metadata.IsEditable)
            {
                // Setting the text binding only after Loaded, and after selecting the first item,
                // keeps the ItemsSource load from overwriting the bound value. An empty list has no
                // first item to select.
                editor.Loaded += (object o, RoutedEventArgs e) =>
                {
                    if (editor.Items.Count > 0)
                    {
                        editor.SelectedIndex = 0;
                    }
                    SetBinding(editor, ComboBox.TextProperty, propertyName);
                };
            }
            else
            {
                // A non-editable combo binds its selected item directly, so the property receives
                // an element of the item source.
                SetBinding(editor, Selector.SelectedItemProperty, propertyName);
            }
            // Both paths are set only when they are non-empty, which leaves the combo's default
            // display and value paths in place otherwise.
            if (metadata.SelectedValuePath.IsNotEmpty())
            {
                editor.SelectedValuePath = metadata.SelectedValuePath;
            }
            if (metadata.DisplayMemberPath.IsNotEmpty())
            {
                editor.DisplayMemberPath = metadata.DisplayMemberPath;
            }
            content = editor;
        }
        else if (metadata.Password)
        {
            content = new PasswordBox();
            SetBinding(content, PasswordBox.PasswordProperty, propertyName);
        }
        else if (propertyType == typeof(string))
        {
            var editor = new TextBox
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                IsSpellCheckEnabled = false
            };
            SetBinding(editor, TextBox.TextProperty, propertyName);
            content = editor;
            if (metadata.SanitizeInput.IsNotEmpty())
            {
                // Removes every occurrence of SanitizeInput as the text changes; with
                // SanitizeInput "#", typing a#b leaves ab.
                editor.TextChanging += (o, e) =>
                {
                    if (editor.Text.IsNotEmpty() && editor.Text.Contains(metadata.SanitizeInput))
                    {
                        editor.Text = editor.Text.Replace(metadata.SanitizeInput, string.Empty);
                    }
                };
            }
            // A browsable field becomes a two-column grid, with the text box filling the star
            // column and the icon button sized to its content in the auto column.
            if (metadata.Browsable)
            {
                var browseButton = new Button
                {
                    Content = new FontIcon { FontSize = 16, Glyph = "\uE712" },
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Stretch
                };

                if (metadata.BrowsableCommand.IsNotEmpty())
                {
                    // The command path resolves against the data context, so the edited object
                    // supplies the browse action; without BrowsableCommand the button has no
                    // command.
                    SetBinding(browseButton, ButtonBase.CommandProperty, metadata.BrowsableCommand);
                }

                var textAndBrowseGrid = new Grid
                {
                    ColumnSpacing = 5
                };
                textAndBrowseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                textAndBrowseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                Grid.SetColumn(editor, 0);
                Grid.SetColumn(browseButton, 1);
                textAndBrowseGrid.Children.Add(editor);
                textAndBrowseGrid.Children.Add(browseButton);
                content = textAndBrowseGrid;
            }
        }
        else if (propertyType == typeof(bool))
        {
            content = new ToggleSwitch();
            SetBinding(content, ToggleSwitch.IsOnProperty, propertyName);
        }
        else
        {
            throw new NotImplementedException(propertyType.Name);
        }
        control.Content = content;

        parentPanel.Children.Add(control);
    }

    private void DataCardEditDialog_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
    {
        if (args.NewValue is not null)
        {
            // Only a class-level attribute on the context's type is read here: a non-empty Name
            // becomes the title, and EditDialogWidth (700 unless changed) becomes the width.
            var metadata = args.NewValue.GetType().GetCustomAttribute<DataCardMetadataAttribute>();
            if (metadata is not null)
            {
                if (metadata.Name.IsNotEmpty())
                {
                    DialogHelper.SetTitle(this, metadata.Name);
                }

                DialogHelper.SetWidth(this, metadata.EditDialogWidth);
            }
            // Button texts are set for every non-null context, whether or not its type carries the
            // attribute.
            DialogHelper.SetPrimaryButtonText(this, "Save");
            DialogHelper.SetCloseButtonText(this, "Close");

            if (args.NewValue is INotifyDataErrorInfo)
            {
                // The path has no explicit source, so it resolves against this control's data
                // context, which is the new object.
                var bs = new Binding { Path = new PropertyPath("HasErrors") };
                // Ties the DoNotCloseOnPrimaryButtonClick value to the object's HasErrors, so it
                // follows whether validation errors currently exist.
                SetBinding(DialogHelper.DoNotCloseOnPrimaryButtonClickProperty, bs);
            }

            // A public instance SaveCommand property whose type is assignable to ICommand becomes
            // the primary button command; a missing, differently typed or null command leaves that
            // command unset.
            var saveCommandProperty = args.NewValue.GetType().GetProperty("SaveCommand", BindingFlags.Instance | BindingFlags.Public);
            if (saveCommandProperty != default && saveCommandProperty.PropertyType.IsAssignableTo(typeof(ICommand)))
            {
                var cmd = (ICommand)saveCommandProperty.GetValue(args.NewValue);
                if (cmd is not null)
                {
                    DialogHelper.SetPrimaryButtonCommand(this, cmd);
                }
            }

            // The negative right margin widens the viewer by 10, and the matching padding keeps
            // the content inside its original bounds.
            var scrollViewer = new ScrollViewer
            {
                Margin = new Thickness(0, 0, -10, 0),
                Padding = new Thickness(0, 0, 10, 0),
            };
            // The new panel is given the context explicitly, so generation starts from the object
            // itself.
            var editControls = new StackPanel
            {
                DataContext = args.NewValue,
            };
            GenerateContentFromDataContext(editControls);

            scrollViewer.Content = editControls;
            Content = scrollViewer;
        }
        else
        {
            Content = null;
        }
    }
}
