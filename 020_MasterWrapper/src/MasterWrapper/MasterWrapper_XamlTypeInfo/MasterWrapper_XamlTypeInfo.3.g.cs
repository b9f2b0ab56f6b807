namespace MasterWrapper.MasterWrapper_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2605")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal partial class XamlTypeInfoProvider
    {
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
            get
            {
                if (_otherProviders == null)
                {
                    global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> otherProviders = new global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider>();
                    global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider XamlControlsXamlMetaDataProvider = new global::Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider();
                    otherProviders.Add(XamlControlsXamlMetaDataProvider);
                    global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider XamlMetaDataProvider = new global::CommunityToolkit.WinUI.Controls.SettingsControlsRns.CommunityToolkit_WinUI_Controls_SettingsControls_XamlTypeInfo.XamlMetaDataProvider();
                    otherProviders.Add(XamlMetaDataProvider);
                    XamlMetaDataProvider = new global::SelraTix.WinUI.Commons.SelraTix_WinUI_Commons_XamlTypeInfo.XamlMetaDataProvider();
                    otherProviders.Add(XamlMetaDataProvider);
                    _otherProviders = otherProviders;
                }
                return _otherProviders;
            }
        }
        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType nonConstructibleType = null;
            foreach (global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider provider in OtherProviders)
            {
                 xamlType = provider.GetXamlType(typeName);
                if (xamlType != null) 
                {
                     if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                     nonConstructibleType = xamlType;
                }
            }
            return nonConstructibleType;
        }
        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType nonConstructibleType = null;
            foreach (global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider provider in OtherProviders)
            {
                 xamlType = provider.GetXamlType(type);
                if (xamlType != null) 
                {
                     if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                     nonConstructibleType = xamlType;
                }
            }
            return nonConstructibleType;
        }

        private object get_0_XamlControlsResources_UseCompactResources(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance).UseCompactResources;
        }
        private void  set_0_XamlControlsResources_UseCompactResources(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance).UseCompactResources = (bool)Value;
        }

        private object get_1_BoolToObjectConverter_FalseValue(object instance)
        {
            return((global::CommunityToolkit.WinUI.Converters.BoolToObjectConverter)instance).FalseValue;
        }
        private void  set_1_BoolToObjectConverter_FalseValue(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Converters.BoolToObjectConverter)instance).FalseValue = (object)Value;
        }

        private object get_2_BoolToObjectConverter_TrueValue(object instance)
        {
            return((global::CommunityToolkit.WinUI.Converters.BoolToObjectConverter)instance).TrueValue;
        }
        private void  set_2_BoolToObjectConverter_TrueValue(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Converters.BoolToObjectConverter)instance).TrueValue = (object)Value;
        }

        private object get_3_VisibilityBasedOnContentConverter_VisibilityWhenNotSet(object instance)
        {
            return((global::SelraTix.WinUI.Commons.Converters.VisibilityBasedOnContentConverter)instance).VisibilityWhenNotSet;
        }
        private void  set_3_VisibilityBasedOnContentConverter_VisibilityWhenNotSet(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Converters.VisibilityBasedOnContentConverter)instance).VisibilityWhenNotSet = (global::Microsoft.UI.Xaml.Visibility)Value;
        }

        private object get_4_VisibilityBasedOnContentConverter_VisibilityWhenSet(object instance)
        {
            return((global::SelraTix.WinUI.Commons.Converters.VisibilityBasedOnContentConverter)instance).VisibilityWhenSet;
        }
        private void  set_4_VisibilityBasedOnContentConverter_VisibilityWhenSet(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Converters.VisibilityBasedOnContentConverter)instance).VisibilityWhenSet = (global::Microsoft.UI.Xaml.Visibility)Value;
        }

        private object get_5_CornerRadius_TopLeft(object instance)
        {
            return((global::Microsoft.UI.Xaml.CornerRadius)instance).TopLeft;
        }
        private void  set_5_CornerRadius_TopLeft(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.CornerRadius tmp = (global::Microsoft.UI.Xaml.CornerRadius)instance;
            tmp.TopLeft = (double)Value;
        }

        private object get_6_CornerRadius_TopRight(object instance)
        {
            return((global::Microsoft.UI.Xaml.CornerRadius)instance).TopRight;
        }
        private void  set_6_CornerRadius_TopRight(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.CornerRadius tmp = (global::Microsoft.UI.Xaml.CornerRadius)instance;
            tmp.TopRight = (double)Value;
        }

        private object get_7_CornerRadius_BottomRight(object instance)
        {
            return((global::Microsoft.UI.Xaml.CornerRadius)instance).BottomRight;
        }
        private void  set_7_CornerRadius_BottomRight(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.CornerRadius tmp = (global::Microsoft.UI.Xaml.CornerRadius)instance;
            tmp.BottomRight = (double)Value;
        }

        private object get_8_CornerRadius_BottomLeft(object instance)
        {
            return((global::Microsoft.UI.Xaml.CornerRadius)instance).BottomLeft;
        }
        private void  set_8_CornerRadius_BottomLeft(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.CornerRadius tmp = (global::Microsoft.UI.Xaml.CornerRadius)instance;
            tmp.BottomLeft = (double)Value;
        }

        private object get_9_EmptyObjectToObjectConverter_EmptyValue(object instance)
        {
            return((global::CommunityToolkit.WinUI.Converters.EmptyObjectToObjectConverter)instance).EmptyValue;
        }
        private void  set_9_EmptyObjectToObjectConverter_EmptyValue(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Converters.EmptyObjectToObjectConverter)instance).EmptyValue = (object)Value;
        }

        private object get_10_EmptyObjectToObjectConverter_NotEmptyValue(object instance)
        {
            return((global::CommunityToolkit.WinUI.Converters.EmptyObjectToObjectConverter)instance).NotEmptyValue;
        }
        private void  set_10_EmptyObjectToObjectConverter_NotEmptyValue(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Converters.EmptyObjectToObjectConverter)instance).NotEmptyValue = (object)Value;
        }

        private object get_11_ProgressRing_IsActive(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsActive;
        }
        private void  set_11_ProgressRing_IsActive(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsActive = (bool)Value;
        }

        private object get_12_ProgressRing_IsIndeterminate(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsIndeterminate;
        }
        private void  set_12_ProgressRing_IsIndeterminate(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsIndeterminate = (bool)Value;
        }

        private object get_13_ProgressRing_Maximum(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Maximum;
        }
        private void  set_13_ProgressRing_Maximum(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Maximum = (double)Value;
        }

        private object get_14_ProgressRing_Minimum(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Minimum;
        }
        private void  set_14_ProgressRing_Minimum(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Minimum = (double)Value;
        }

        private object get_15_ProgressRing_TemplateSettings(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).TemplateSettings;
        }

        private object get_16_ProgressRing_Value(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Value;
        }
        private void  set_16_ProgressRing_Value(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Value = (double)Value;
        }

        private object get_17_SettingsExpander_Content(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Content;
        }
        private void  set_17_SettingsExpander_Content(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Content = (object)Value;
        }

        private object get_18_SettingsExpander_Description(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Description;
        }
        private void  set_18_SettingsExpander_Description(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Description = (object)Value;
        }

        private object get_19_SettingsExpander_Header(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Header;
        }
        private void  set_19_SettingsExpander_Header(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Header = (object)Value;
        }

        private object get_20_SettingsExpander_HeaderIcon(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).HeaderIcon;
        }
        private void  set_20_SettingsExpander_HeaderIcon(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).HeaderIcon = (global::Microsoft.UI.Xaml.Controls.IconElement)Value;
        }

        private object get_21_SettingsExpander_IsExpanded(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).IsExpanded;
        }
        private void  set_21_SettingsExpander_IsExpanded(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).IsExpanded = (bool)Value;
        }

        private object get_22_SettingsExpander_Items(object instance)
        {
            return (global::System.Collections.Generic.IList<object>)((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Items;
        }
        private void  set_22_SettingsExpander_Items(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Items = (global::System.Collections.Generic.IList<object>)Value;
        }

        private object get_23_SettingsExpander_ItemsSource(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemsSource;
        }
        private void  set_23_SettingsExpander_ItemsSource(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemsSource = (object)Value;
        }

        private object get_24_SettingsExpander_ItemTemplate(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemTemplate;
        }
        private void  set_24_SettingsExpander_ItemTemplate(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemTemplate = (object)Value;
        }

        private object get_25_SettingsExpander_ItemContainerStyleSelector(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemContainerStyleSelector;
        }
        private void  set_25_SettingsExpander_ItemContainerStyleSelector(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemContainerStyleSelector = (global::Microsoft.UI.Xaml.Controls.StyleSelector)Value;
        }

        private object get_26_SettingsExpander_ItemsHeader(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemsHeader;
        }
        private void  set_26_SettingsExpander_ItemsHeader(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemsHeader = (global::Microsoft.UI.Xaml.UIElement)Value;
        }

        private object get_27_SettingsExpander_ItemsFooter(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemsFooter;
        }
        private void  set_27_SettingsExpander_ItemsFooter(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemsFooter = (global::Microsoft.UI.Xaml.UIElement)Value;
        }

        private object get_28_Expander_IsExpanded(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.Expander)instance).IsExpanded;
        }
        private void  set_28_Expander_IsExpanded(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.Expander)instance).IsExpanded = (bool)Value;
        }

        private object get_29_Expander_Header(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.Expander)instance).Header;
        }
        private void  set_29_Expander_Header(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.Expander)instance).Header = (object)Value;
        }

        private object get_30_Expander_ExpandDirection(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.Expander)instance).ExpandDirection;
        }
        private void  set_30_Expander_ExpandDirection(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.Expander)instance).ExpandDirection = (global::Microsoft.UI.Xaml.Controls.ExpandDirection)Value;
        }

        private object get_31_Expander_HeaderTemplate(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.Expander)instance).HeaderTemplate;
        }
        private void  set_31_Expander_HeaderTemplate(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.Expander)instance).HeaderTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }

        private object get_32_Expander_HeaderTemplateSelector(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.Expander)instance).HeaderTemplateSelector;
        }
        private void  set_32_Expander_HeaderTemplateSelector(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.Expander)instance).HeaderTemplateSelector = (global::Microsoft.UI.Xaml.Controls.DataTemplateSelector)Value;
        }

        private object get_33_Expander_TemplateSettings(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.Expander)instance).TemplateSettings;
        }

        private object get_34_SettingsCard_ContentAlignment(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ContentAlignment;
        }
        private void  set_34_SettingsCard_ContentAlignment(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ContentAlignment = (global::CommunityToolkit.WinUI.Controls.ContentAlignment)Value;
        }

        private object get_35_SettingsCard_Description(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Description;
        }
        private void  set_35_SettingsCard_Description(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Description = (object)Value;
        }

        private object get_36_SettingsCard_Header(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Header;
        }
        private void  set_36_SettingsCard_Header(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Header = (object)Value;
        }

        private object get_37_SettingsCard_IsClickEnabled(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsClickEnabled;
        }
        private void  set_37_SettingsCard_IsClickEnabled(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsClickEnabled = (bool)Value;
        }

        private object get_38_SettingsCard_HeaderIcon(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).HeaderIcon;
        }
        private void  set_38_SettingsCard_HeaderIcon(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).HeaderIcon = (global::Microsoft.UI.Xaml.Controls.IconElement)Value;
        }

        private object get_39_SettingsCard_ActionIcon(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIcon;
        }
        private void  set_39_SettingsCard_ActionIcon(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIcon = (global::Microsoft.UI.Xaml.Controls.IconElement)Value;
        }

        private object get_40_SettingsCard_ActionIconToolTip(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIconToolTip;
        }
        private void  set_40_SettingsCard_ActionIconToolTip(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIconToolTip = (string)Value;
        }

        private object get_41_SettingsCard_IsActionIconVisible(object instance)
        {
            return((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsActionIconVisible;
        }
        private void  set_41_SettingsCard_IsActionIconVisible(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsActionIconVisible = (bool)Value;
        }

        private object get_42_ImageIcon_Source(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.ImageIcon)instance).Source;
        }
        private void  set_42_ImageIcon_Source(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ImageIcon)instance).Source = (global::Microsoft.UI.Xaml.Media.ImageSource)Value;
        }

        private object get_43_Hyperlink_Command(object instance)
        {
            return((global::SelraTix.WinUI.Commons.Controls.Hyperlink)instance).Command;
        }
        private void  set_43_Hyperlink_Command(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.Hyperlink)instance).Command = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_44_Hyperlink_Url(object instance)
        {
            return((global::SelraTix.WinUI.Commons.Controls.Hyperlink)instance).Url;
        }
        private void  set_44_Hyperlink_Url(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.Hyperlink)instance).Url = (object)Value;
        }

        private object get_45_ImageHelpers_Source(object instance)
        {
            return global::SelraTix.WinUI.Commons.Helpers.ImageHelpers.GetSource((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void  set_45_ImageHelpers_Source(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Helpers.ImageHelpers.SetSource((global::Microsoft.UI.Xaml.DependencyObject)instance, Value);
        }

        private object get_46_InfoBar_Content(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).Content;
        }
        private void  set_46_InfoBar_Content(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).Content = (object)Value;
        }

        private object get_47_InfoBar_IsClosable(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).IsClosable;
        }
        private void  set_47_InfoBar_IsClosable(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).IsClosable = (bool)Value;
        }

        private object get_48_InfoBar_IsOpen(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).IsOpen;
        }
        private void  set_48_InfoBar_IsOpen(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).IsOpen = (bool)Value;
        }

        private object get_49_InfoBar_Message(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).Message;
        }
        private void  set_49_InfoBar_Message(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).Message = (string)Value;
        }

        private object get_50_InfoBar_Severity(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).Severity;
        }
        private void  set_50_InfoBar_Severity(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).Severity = (global::Microsoft.UI.Xaml.Controls.InfoBarSeverity)Value;
        }

        private object get_51_InfoBar_ActionButton(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).ActionButton;
        }
        private void  set_51_InfoBar_ActionButton(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).ActionButton = (global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)Value;
        }

        private object get_52_InfoBar_CloseButtonCommand(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).CloseButtonCommand;
        }
        private void  set_52_InfoBar_CloseButtonCommand(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).CloseButtonCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_53_InfoBar_CloseButtonCommandParameter(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).CloseButtonCommandParameter;
        }
        private void  set_53_InfoBar_CloseButtonCommandParameter(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).CloseButtonCommandParameter = (object)Value;
        }

        private object get_54_InfoBar_CloseButtonStyle(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).CloseButtonStyle;
        }
        private void  set_54_InfoBar_CloseButtonStyle(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).CloseButtonStyle = (global::Microsoft.UI.Xaml.Style)Value;
        }

        private object get_55_InfoBar_ContentTemplate(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).ContentTemplate;
        }
        private void  set_55_InfoBar_ContentTemplate(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).ContentTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }

        private object get_56_InfoBar_IconSource(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).IconSource;
        }
        private void  set_56_InfoBar_IconSource(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).IconSource = (global::Microsoft.UI.Xaml.Controls.IconSource)Value;
        }

        private object get_57_InfoBar_IsIconVisible(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).IsIconVisible;
        }
        private void  set_57_InfoBar_IsIconVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).IsIconVisible = (bool)Value;
        }

        private object get_58_InfoBar_TemplateSettings(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).TemplateSettings;
        }

        private object get_59_InfoBar_Title(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).Title;
        }
        private void  set_59_InfoBar_Title(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBar)instance).Title = (string)Value;
        }

        private object get_60_SettingsCardTextBox_DialogWidth(object instance)
        {
            return((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).DialogWidth;
        }
        private void  set_60_SettingsCardTextBox_DialogWidth(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).DialogWidth = (double)Value;
        }

        private object get_61_SettingsCardTextBox_Label(object instance)
        {
            return((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).Label;
        }
        private void  set_61_SettingsCardTextBox_Label(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).Label = (string)Value;
        }

        private object get_62_SettingsCardTextBox_Text(object instance)
        {
            return((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).Text;
        }
        private void  set_62_SettingsCardTextBox_Text(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).Text = (string)Value;
        }

        private object get_63_SettingsCardTextBox_EditCommand(object instance)
        {
            return((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).EditCommand;
        }
        private void  set_63_SettingsCardTextBox_EditCommand(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).EditCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_64_SettingsCardTextBox_AcceptsReturn(object instance)
        {
            return((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).AcceptsReturn;
        }
        private void  set_64_SettingsCardTextBox_AcceptsReturn(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).AcceptsReturn = (bool)Value;
        }

        private object get_65_SettingsCardTextBox_VariableMaxWidth(object instance)
        {
            return((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).VariableMaxWidth;
        }
        private void  set_65_SettingsCardTextBox_VariableMaxWidth(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).VariableMaxWidth = (double)Value;
        }

        private object get_66_SettingsCardTextBox_DefaultEditCommand(object instance)
        {
            return((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).DefaultEditCommand;
        }

        private object get_67_NumberBox_SpinButtonPlacementMode(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SpinButtonPlacementMode;
        }
        private void  set_67_NumberBox_SpinButtonPlacementMode(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SpinButtonPlacementMode = (global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode)Value;
        }

        private object get_68_NumberBox_Value(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Value;
        }
        private void  set_68_NumberBox_Value(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Value = (double)Value;
        }

        private object get_69_NumberBox_AcceptsExpression(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).AcceptsExpression;
        }
        private void  set_69_NumberBox_AcceptsExpression(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).AcceptsExpression = (bool)Value;
        }

        private object get_70_NumberBox_Description(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Description;
        }
        private void  set_70_NumberBox_Description(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Description = (object)Value;
        }

        private object get_71_NumberBox_Header(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Header;
        }
        private void  set_71_NumberBox_Header(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Header = (object)Value;
        }

        private object get_72_NumberBox_HeaderTemplate(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).HeaderTemplate;
        }
        private void  set_72_NumberBox_HeaderTemplate(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).HeaderTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }

        private object get_73_NumberBox_IsWrapEnabled(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).IsWrapEnabled;
        }
        private void  set_73_NumberBox_IsWrapEnabled(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).IsWrapEnabled = (bool)Value;
        }

        private object get_74_NumberBox_LargeChange(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).LargeChange;
        }
        private void  set_74_NumberBox_LargeChange(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).LargeChange = (double)Value;
        }

        private object get_75_NumberBox_Maximum(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Maximum;
        }
        private void  set_75_NumberBox_Maximum(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Maximum = (double)Value;
        }

        private object get_76_NumberBox_Minimum(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Minimum;
        }
        private void  set_76_NumberBox_Minimum(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Minimum = (double)Value;
        }

        private object get_77_NumberBox_NumberFormatter(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).NumberFormatter;
        }
        private void  set_77_NumberBox_NumberFormatter(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).NumberFormatter = (global::Windows.Globalization.NumberFormatting.INumberFormatter2)Value;
        }

        private object get_78_NumberBox_PlaceholderText(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).PlaceholderText;
        }
        private void  set_78_NumberBox_PlaceholderText(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).PlaceholderText = (string)Value;
        }

        private object get_79_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus(object instance)
        {
            return((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).PreventKeyboardDisplayOnProgrammaticFocus;
        }
    }
}
