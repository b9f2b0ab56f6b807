#pragma warning disable 1591

namespace MasterWrapper.MasterWrapper_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::Microsoft.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex) 
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::System.String typeName = _typeNameTable[typeIndex];
            global::System.Type realType = _typeTable[typeIndex];
            switch(typeIndex)
            {
            case 0:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.ResourceDictionary")) { Activator=Activate_0_XamlControlsResources, StaticInitializer=StaticInitializer_0_XamlControlsResources, DictionaryAdd=MapAdd_0_XamlControlsResources };
                ((XamlUserType)xamlType).AddMemberName("UseCompactResources");
                break;
            case 1:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 2:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 3:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 4:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_4_BoolNegationConverter, StaticInitializer=StaticInitializer_4_BoolNegationConverter };
                break;
            case 5:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("CommunityToolkit.WinUI.Converters.BoolToObjectConverter")) { Activator=Activate_5_BoolToVisibilityConverter, StaticInitializer=StaticInitializer_5_BoolToVisibilityConverter };
                break;
            case 6:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { Activator=Activate_6_BoolToObjectConverter, StaticInitializer=StaticInitializer_6_BoolToObjectConverter };
                ((XamlUserType)xamlType).AddMemberName("FalseValue");
                ((XamlUserType)xamlType).AddMemberName("TrueValue");
                break;
            case 7:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 8:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_8_VisibilityBasedOnContentConverter, StaticInitializer=StaticInitializer_8_VisibilityBasedOnContentConverter };
                ((XamlUserType)xamlType).AddMemberName("VisibilityWhenNotSet");
                ((XamlUserType)xamlType).AddMemberName("VisibilityWhenSet");
                break;
            case 9:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 10:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_10_ViewModelLocator, StaticInitializer=StaticInitializer_10_ViewModelLocator };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 11:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.ValueType")) { StaticInitializer=StaticInitializer_11_CornerRadius };
                ((XamlUserType)xamlType).AddMemberName("TopLeft");
                ((XamlUserType)xamlType).AddMemberName("TopRight");
                ((XamlUserType)xamlType).AddMemberName("BottomRight");
                ((XamlUserType)xamlType).AddMemberName("BottomLeft");
                break;
            case 12:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { StaticInitializer=StaticInitializer_12_ValueType };
                break;
            case 13:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 14:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { Activator=Activate_14_EmptyObjectToObjectConverter, StaticInitializer=StaticInitializer_14_EmptyObjectToObjectConverter };
                ((XamlUserType)xamlType).AddMemberName("EmptyValue");
                ((XamlUserType)xamlType).AddMemberName("NotEmptyValue");
                break;
            case 15:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_15_DateFormatConverter, StaticInitializer=StaticInitializer_15_DateFormatConverter };
                break;
            case 16:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_16_StringToUriConverter, StaticInitializer=StaticInitializer_16_StringToUriConverter };
                break;
            case 17:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_17_EmptyValueAsDashConverter, StaticInitializer=StaticInitializer_17_EmptyValueAsDashConverter };
                break;
            case 18:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_18_TabToSpacesConverter, StaticInitializer=StaticInitializer_18_TabToSpacesConverter };
                break;
            case 19:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_19_StringArrayToStringConverter, StaticInitializer=StaticInitializer_19_StringArrayToStringConverter };
                break;
            case 20:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_20_PowerShellScriptDisplayConverter, StaticInitializer=StaticInitializer_20_PowerShellScriptDisplayConverter };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 21:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control")) { Activator=Activate_21_ProgressRing, StaticInitializer=StaticInitializer_21_ProgressRing };
                ((XamlUserType)xamlType).AddMemberName("IsActive");
                ((XamlUserType)xamlType).AddMemberName("IsIndeterminate");
                ((XamlUserType)xamlType).AddMemberName("Maximum");
                ((XamlUserType)xamlType).AddMemberName("Minimum");
                ((XamlUserType)xamlType).AddMemberName("TemplateSettings");
                ((XamlUserType)xamlType).AddMemberName("Value");
                break;
            case 22:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 23:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { StaticInitializer=StaticInitializer_23_ProgressRingTemplateSettings };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 24:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control")) { Activator=Activate_24_SettingsExpander, StaticInitializer=StaticInitializer_24_SettingsExpander };
                ((XamlUserType)xamlType).SetContentPropertyName("CommunityToolkit.WinUI.Controls.SettingsExpander.Content");
                ((XamlUserType)xamlType).AddMemberName("Content");
                ((XamlUserType)xamlType).AddMemberName("Description");
                ((XamlUserType)xamlType).AddMemberName("Header");
                ((XamlUserType)xamlType).AddMemberName("HeaderIcon");
                ((XamlUserType)xamlType).AddMemberName("IsExpanded");
                ((XamlUserType)xamlType).AddMemberName("Items");
                ((XamlUserType)xamlType).AddMemberName("ItemsSource");
                ((XamlUserType)xamlType).AddMemberName("ItemTemplate");
                ((XamlUserType)xamlType).AddMemberName("ItemContainerStyleSelector");
                ((XamlUserType)xamlType).AddMemberName("ItemsHeader");
                ((XamlUserType)xamlType).AddMemberName("ItemsFooter");
                break;
            case 25:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 26:
                xamlType = new XamlUserType(this, typeName, realType, null) { StaticInitializer=StaticInitializer_26_IList, CollectionAdd=VectorAdd_26_IList };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 27:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 28:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 29:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl")) { Activator=Activate_29_Expander, StaticInitializer=StaticInitializer_29_Expander };
                ((XamlUserType)xamlType).AddMemberName("IsExpanded");
                ((XamlUserType)xamlType).AddMemberName("Header");
                ((XamlUserType)xamlType).AddMemberName("ExpandDirection");
                ((XamlUserType)xamlType).AddMemberName("HeaderTemplate");
                ((XamlUserType)xamlType).AddMemberName("HeaderTemplateSelector");
                ((XamlUserType)xamlType).AddMemberName("TemplateSettings");
                break;
            case 30:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 31:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_31_ExpandDirection };
                ((XamlUserType)xamlType).AddEnumValue("Down", global::Microsoft.UI.Xaml.Controls.ExpandDirection.Down);
                ((XamlUserType)xamlType).AddEnumValue("Up", global::Microsoft.UI.Xaml.Controls.ExpandDirection.Up);
                break;
            case 32:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.ValueType")) { StaticInitializer=StaticInitializer_32_Enum };
                break;
            case 33:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 34:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 35:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { StaticInitializer=StaticInitializer_35_ExpanderTemplateSettings };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 36:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Primitives.ButtonBase")) { Activator=Activate_36_SettingsCard, StaticInitializer=StaticInitializer_36_SettingsCard };
                ((XamlUserType)xamlType).AddMemberName("ContentAlignment");
                ((XamlUserType)xamlType).AddMemberName("Description");
                ((XamlUserType)xamlType).AddMemberName("Header");
                ((XamlUserType)xamlType).AddMemberName("IsClickEnabled");
                ((XamlUserType)xamlType).AddMemberName("HeaderIcon");
                ((XamlUserType)xamlType).AddMemberName("ActionIcon");
                ((XamlUserType)xamlType).AddMemberName("ActionIconToolTip");
                ((XamlUserType)xamlType).AddMemberName("IsActionIconVisible");
                break;
            case 37:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 38:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_38_ContentAlignment };
                ((XamlUserType)xamlType).AddEnumValue("Right", global::CommunityToolkit.WinUI.Controls.ContentAlignment.Right);
                ((XamlUserType)xamlType).AddEnumValue("Left", global::CommunityToolkit.WinUI.Controls.ContentAlignment.Left);
                ((XamlUserType)xamlType).AddEnumValue("Vertical", global::CommunityToolkit.WinUI.Controls.ContentAlignment.Vertical);
                break;
            case 39:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 40:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.IconElement")) { Activator=Activate_40_ImageIcon, StaticInitializer=StaticInitializer_40_ImageIcon };
                ((XamlUserType)xamlType).AddMemberName("Source");
                break;
            case 41:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 42:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TextBox")) { Activator=Activate_42_ReadOnlyTextBox, StaticInitializer=StaticInitializer_42_ReadOnlyTextBox };
                break;
            case 43:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 44:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TextBox")) { Activator=Activate_44_Hyperlink, StaticInitializer=StaticInitializer_44_Hyperlink };
                ((XamlUserType)xamlType).AddMemberName("Command");
                ((XamlUserType)xamlType).AddMemberName("Url");
                break;
            case 45:
                xamlType = new XamlUserType(this, typeName, realType, null) { StaticInitializer=StaticInitializer_45_ICommand };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 46:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { StaticInitializer=StaticInitializer_46_ImageHelpers };
                ((XamlUserType)xamlType).AddMemberName("Source");
                break;
            case 47:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control")) { Activator=Activate_47_InfoBar, StaticInitializer=StaticInitializer_47_InfoBar };
                ((XamlUserType)xamlType).SetContentPropertyName("Microsoft.UI.Xaml.Controls.InfoBar.Content");
                ((XamlUserType)xamlType).AddMemberName("Content");
                ((XamlUserType)xamlType).AddMemberName("IsClosable");
                ((XamlUserType)xamlType).AddMemberName("IsOpen");
                ((XamlUserType)xamlType).AddMemberName("Message");
                ((XamlUserType)xamlType).AddMemberName("Severity");
                ((XamlUserType)xamlType).AddMemberName("ActionButton");
                ((XamlUserType)xamlType).AddMemberName("CloseButtonCommand");
                ((XamlUserType)xamlType).AddMemberName("CloseButtonCommandParameter");
                ((XamlUserType)xamlType).AddMemberName("CloseButtonStyle");
                ((XamlUserType)xamlType).AddMemberName("ContentTemplate");
                ((XamlUserType)xamlType).AddMemberName("IconSource");
                ((XamlUserType)xamlType).AddMemberName("IsIconVisible");
                ((XamlUserType)xamlType).AddMemberName("TemplateSettings");
                ((XamlUserType)xamlType).AddMemberName("Title");
                break;
            case 48:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_48_InfoBarSeverity };
                ((XamlUserType)xamlType).AddEnumValue("Informational", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Informational);
                ((XamlUserType)xamlType).AddEnumValue("Success", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Success);
                ((XamlUserType)xamlType).AddEnumValue("Warning", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Warning);
                ((XamlUserType)xamlType).AddEnumValue("Error", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Error);
                break;
            case 49:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 50:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 51:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { StaticInitializer=StaticInitializer_51_InfoBarTemplateSettings };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 52:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_52_BlueprintsView, StaticInitializer=StaticInitializer_52_BlueprintsView };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 53:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 54:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Window")) { Activator=Activate_54_BlueprintsWindow, StaticInitializer=StaticInitializer_54_BlueprintsWindow };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 55:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 56:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control")) { Activator=Activate_56_SettingsCardTextBox, StaticInitializer=StaticInitializer_56_SettingsCardTextBox };
                ((XamlUserType)xamlType).AddMemberName("DialogWidth");
                ((XamlUserType)xamlType).AddMemberName("Label");
                ((XamlUserType)xamlType).AddMemberName("Text");
                ((XamlUserType)xamlType).AddMemberName("EditCommand");
                ((XamlUserType)xamlType).AddMemberName("AcceptsReturn");
                ((XamlUserType)xamlType).AddMemberName("VariableMaxWidth");
                ((XamlUserType)xamlType).AddMemberName("DefaultEditCommand");
                break;
            case 57:
                xamlType = new XamlUserType(this, typeName, realType, null) { StaticInitializer=StaticInitializer_57_IAsyncRelayCommand };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 58:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_58_PowerShellHexColorStringToARGBStringConverter, StaticInitializer=StaticInitializer_58_PowerShellHexColorStringToARGBStringConverter };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 59:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox")) { Activator=Activate_59_NumberBox, StaticInitializer=StaticInitializer_59_NumberBox };
                break;
            case 60:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control")) { Activator=Activate_60_NumberBox, StaticInitializer=StaticInitializer_60_NumberBox };
                ((XamlUserType)xamlType).AddMemberName("SpinButtonPlacementMode");
                ((XamlUserType)xamlType).AddMemberName("Value");
                ((XamlUserType)xamlType).AddMemberName("AcceptsExpression");
                ((XamlUserType)xamlType).AddMemberName("Description");
                ((XamlUserType)xamlType).AddMemberName("Header");
                ((XamlUserType)xamlType).AddMemberName("HeaderTemplate");
                ((XamlUserType)xamlType).AddMemberName("IsWrapEnabled");
                ((XamlUserType)xamlType).AddMemberName("LargeChange");
                ((XamlUserType)xamlType).AddMemberName("Maximum");
                ((XamlUserType)xamlType).AddMemberName("Minimum");
                ((XamlUserType)xamlType).AddMemberName("NumberFormatter");
                ((XamlUserType)xamlType).AddMemberName("PlaceholderText");
                ((XamlUserType)xamlType).AddMemberName("PreventKeyboardDisplayOnProgrammaticFocus");
                ((XamlUserType)xamlType).AddMemberName("SelectionFlyout");
                ((XamlUserType)xamlType).AddMemberName("SelectionHighlightColor");
                ((XamlUserType)xamlType).AddMemberName("SmallChange");
                ((XamlUserType)xamlType).AddMemberName("Text");
                ((XamlUserType)xamlType).AddMemberName("TextReadingOrder");
                ((XamlUserType)xamlType).AddMemberName("ValidationMode");
                break;
            case 61:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_61_NumberBoxSpinButtonPlacementMode };
                ((XamlUserType)xamlType).AddEnumValue("Hidden", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Hidden);
                ((XamlUserType)xamlType).AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Compact);
                ((XamlUserType)xamlType).AddEnumValue("Inline", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Inline);
                break;
            case 62:
                xamlType = new XamlUserType(this, typeName, realType, null) { StaticInitializer=StaticInitializer_62_INumberFormatter2 };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 63:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 64:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 65:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 66:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_66_NumberBoxValidationMode };
                ((XamlUserType)xamlType).AddEnumValue("InvalidInputOverwritten", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.InvalidInputOverwritten);
                ((XamlUserType)xamlType).AddEnumValue("Disabled", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.Disabled);
                break;
            case 67:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_67_ConfigPage, StaticInitializer=StaticInitializer_67_ConfigPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 68:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 69:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_69_DialogHelper, StaticInitializer=StaticInitializer_69_DialogHelper };
                ((XamlUserType)xamlType).AddMemberName("CloseButtonText");
                ((XamlUserType)xamlType).AddMemberName("PrimaryButtonText");
                ((XamlUserType)xamlType).AddMemberName("Title");
                ((XamlUserType)xamlType).AddMemberName("Width");
                ((XamlUserType)xamlType).AddMemberName("Height");
                ((XamlUserType)xamlType).AddMemberName("DoNotCloseOnPrimaryButtonClick");
                ((XamlUserType)xamlType).AddMemberName("PrimaryButtonCommand");
                ((XamlUserType)xamlType).AddMemberName("CanUserClose");
                ((XamlUserType)xamlType).AddMemberName("CloseButtonCommand");
                break;
            case 70:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_70_EditLogPathDialog, StaticInitializer=StaticInitializer_70_EditLogPathDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 71:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control")) { Activator=Activate_71_ColorPicker, StaticInitializer=StaticInitializer_71_ColorPicker };
                ((XamlUserType)xamlType).AddMemberName("ColorSpectrumShape");
                ((XamlUserType)xamlType).AddMemberName("IsAlphaEnabled");
                ((XamlUserType)xamlType).AddMemberName("IsAlphaSliderVisible");
                ((XamlUserType)xamlType).AddMemberName("IsAlphaTextInputVisible");
                ((XamlUserType)xamlType).AddMemberName("IsColorChannelTextInputVisible");
                ((XamlUserType)xamlType).AddMemberName("IsColorSliderVisible");
                ((XamlUserType)xamlType).AddMemberName("IsHexInputVisible");
                ((XamlUserType)xamlType).AddMemberName("IsMoreButtonVisible");
                ((XamlUserType)xamlType).AddMemberName("Color");
                ((XamlUserType)xamlType).AddMemberName("ColorSpectrumComponents");
                ((XamlUserType)xamlType).AddMemberName("IsColorPreviewVisible");
                ((XamlUserType)xamlType).AddMemberName("IsColorSpectrumVisible");
                ((XamlUserType)xamlType).AddMemberName("MaxHue");
                ((XamlUserType)xamlType).AddMemberName("MaxSaturation");
                ((XamlUserType)xamlType).AddMemberName("MaxValue");
                ((XamlUserType)xamlType).AddMemberName("MinHue");
                ((XamlUserType)xamlType).AddMemberName("MinSaturation");
                ((XamlUserType)xamlType).AddMemberName("MinValue");
                ((XamlUserType)xamlType).AddMemberName("Orientation");
                ((XamlUserType)xamlType).AddMemberName("PreviousColor");
                break;
            case 72:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_72_ColorSpectrumShape };
                ((XamlUserType)xamlType).AddEnumValue("Box", global::Microsoft.UI.Xaml.Controls.ColorSpectrumShape.Box);
                ((XamlUserType)xamlType).AddEnumValue("Ring", global::Microsoft.UI.Xaml.Controls.ColorSpectrumShape.Ring);
                break;
            case 73:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.ValueType")) { StaticInitializer=StaticInitializer_73_Color };
                break;
            case 74:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_74_ColorSpectrumComponents };
                ((XamlUserType)xamlType).AddEnumValue("HueValue", global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.HueValue);
                ((XamlUserType)xamlType).AddEnumValue("ValueHue", global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.ValueHue);
                ((XamlUserType)xamlType).AddEnumValue("HueSaturation", global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.HueSaturation);
                ((XamlUserType)xamlType).AddEnumValue("SaturationHue", global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.SaturationHue);
                ((XamlUserType)xamlType).AddEnumValue("SaturationValue", global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.SaturationValue);
                ((XamlUserType)xamlType).AddEnumValue("ValueSaturation", global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.ValueSaturation);
                break;
            case 75:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 76:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 77:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.ValueType"));
                ((XamlUserType)xamlType).SetBoxedType(GetXamlTypeByName("Windows.UI.Color"));
                ((XamlUserType)xamlType).BoxInstance = ((XamlUserType)xamlType).BoxType<global::Windows.UI.Color>;
                ((XamlUserType)xamlType).StaticInitializer = StaticInitializer_77_Nullable;
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 78:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_78_PickColorDialog, StaticInitializer=StaticInitializer_78_PickColorDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 79:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl")) { Activator=Activate_79_ValidatedControl, StaticInitializer=StaticInitializer_79_ValidatedControl };
                ((XamlUserType)xamlType).AddMemberName("ValidatedProperty");
                ((XamlUserType)xamlType).AddMemberName("ValidationContext");
                ((XamlUserType)xamlType).AddMemberName("Errors");
                ((XamlUserType)xamlType).AddMemberName("ValidationTemplate");
                break;
            case 80:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector")) { Activator=Activate_80_FileDetectionMethodDataTemplateSelector, StaticInitializer=StaticInitializer_80_FileDetectionMethodDataTemplateSelector };
                ((XamlUserType)xamlType).AddMemberName("DateTemplate");
                ((XamlUserType)xamlType).AddMemberName("VersionOrSizeTemplate");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 81:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.ValueType")) { StaticInitializer=StaticInitializer_81_Thickness };
                ((XamlUserType)xamlType).AddMemberName("Left");
                ((XamlUserType)xamlType).AddMemberName("Top");
                ((XamlUserType)xamlType).AddMemberName("Right");
                ((XamlUserType)xamlType).AddMemberName("Bottom");
                break;
            case 82:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_82_EditFileDetectionRuleDialog, StaticInitializer=StaticInitializer_82_EditFileDetectionRuleDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 83:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_83_EditMsiDetectionRuleDialog, StaticInitializer=StaticInitializer_83_EditMsiDetectionRuleDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 84:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_84_RegistryDetectionMethodToVisibilityConverter, StaticInitializer=StaticInitializer_84_RegistryDetectionMethodToVisibilityConverter };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 85:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_85_EditRegistryDetectionRuleDialog, StaticInitializer=StaticInitializer_85_EditRegistryDetectionRuleDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 86:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.WebView2")) { Activator=Activate_86_PowerShellEditor, StaticInitializer=StaticInitializer_86_PowerShellEditor };
                ((XamlUserType)xamlType).AddMemberName("AdditionalModules");
                ((XamlUserType)xamlType).AddMemberName("EditedFile");
                ((XamlUserType)xamlType).AddMemberName("EnableMinimap");
                ((XamlUserType)xamlType).AddMemberName("Settings");
                ((XamlUserType)xamlType).AddMemberName("Snippets");
                ((XamlUserType)xamlType).AddMemberName("StorageId");
                ((XamlUserType)xamlType).AddMemberName("Text");
                ((XamlUserType)xamlType).AddMemberName("UsePSES");
                ((XamlUserType)xamlType).AddMemberName("Workspace");
                ((XamlUserType)xamlType).AddMemberName("ReferenceFiles");
                ((XamlUserType)xamlType).AddMemberName("SaveCommand");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 87:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement")) { Activator=Activate_87_WebView2, StaticInitializer=StaticInitializer_87_WebView2 };
                ((XamlUserType)xamlType).AddMemberName("DefaultBackgroundColor");
                ((XamlUserType)xamlType).AddMemberName("CanGoBack");
                ((XamlUserType)xamlType).AddMemberName("CanGoForward");
                ((XamlUserType)xamlType).AddMemberName("CoreWebView2");
                ((XamlUserType)xamlType).AddMemberName("Source");
                break;
            case 88:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 89:
                xamlType = new XamlUserType(this, typeName, realType, null) { StaticInitializer=StaticInitializer_89_IEnumerable };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 90:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { StaticInitializer=StaticInitializer_90_CoreWebView2 };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 91:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { StaticInitializer=StaticInitializer_91_Uri };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 92:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_92_EditScriptDetectionRuleDialog, StaticInitializer=StaticInitializer_92_EditScriptDetectionRuleDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 93:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_93_MainMenuPageHelpers, StaticInitializer=StaticInitializer_93_MainMenuPageHelpers };
                ((XamlUserType)xamlType).AddMemberName("AuxControlsDataContext");
                ((XamlUserType)xamlType).AddMemberName("SelectedPage");
                ((XamlUserType)xamlType).AddMemberName("AuxControlsTemplate");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 94:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject")) { StaticInitializer=StaticInitializer_94_MainMenuPageItem };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 95:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { StaticInitializer=StaticInitializer_95_ObservableObject };
                break;
            case 96:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl")) { Activator=Activate_96_DataCard, StaticInitializer=StaticInitializer_96_DataCard };
                ((XamlUserType)xamlType).AddMemberName("EditCommand");
                break;
            case 97:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_97_DigitalSignaturePage, StaticInitializer=StaticInitializer_97_DigitalSignaturePage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 98:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_98_EditGeneralInfoDialog, StaticInitializer=StaticInitializer_98_EditGeneralInfoDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 99:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_99_EditInformationUrlDialog, StaticInitializer=StaticInitializer_99_EditInformationUrlDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 100:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_100_EditNotesDialog, StaticInitializer=StaticInitializer_100_EditNotesDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 101:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_101_DropFilesHelper, StaticInitializer=StaticInitializer_101_DropFilesHelper };
                ((XamlUserType)xamlType).AddMemberName("AllowDrop");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 102:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_102_DetectionMethodVisibilityConverter, StaticInitializer=StaticInitializer_102_DetectionMethodVisibilityConverter };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 103:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_103_EmptyOrNullStringToVisibilityConverter, StaticInitializer=StaticInitializer_103_EmptyOrNullStringToVisibilityConverter };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 104:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 105:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Button")) { Activator=Activate_105_DropDownButton, StaticInitializer=StaticInitializer_105_DropDownButton };
                break;
            case 106:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 107:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector")) { Activator=Activate_107_AppDetectionMethodDataTemplateSelector, StaticInitializer=StaticInitializer_107_AppDetectionMethodDataTemplateSelector };
                ((XamlUserType)xamlType).AddMemberName("MsiDetectionRuleTemplate");
                ((XamlUserType)xamlType).AddMemberName("RegistryDetectionRuleTemplate");
                ((XamlUserType)xamlType).AddMemberName("FileDetectionRuleTemplate");
                ((XamlUserType)xamlType).AddMemberName("PowerShellScriptTemplate");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 108:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_108_ColumnSharedSizeHelper, StaticInitializer=StaticInitializer_108_ColumnSharedSizeHelper };
                ((XamlUserType)xamlType).AddMemberName("IsSharedSizeScope");
                ((XamlUserType)xamlType).AddMemberName("Groups");
                ((XamlUserType)xamlType).AddMemberName("SharedSizeGroup");
                break;
            case 109:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { StaticInitializer=StaticInitializer_109_Dictionary, DictionaryAdd=MapAdd_109_Dictionary };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 110:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { Activator=Activate_110_ColumnSharedSizeGroup, StaticInitializer=StaticInitializer_110_ColumnSharedSizeGroup };
                break;
            case 111:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control")) { Activator=Activate_111_DataDisplayControl, StaticInitializer=StaticInitializer_111_DataDisplayControl };
                ((XamlUserType)xamlType).AddMemberName("Label");
                ((XamlUserType)xamlType).AddMemberName("Text");
                break;
            case 112:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_112_GeneralPage, StaticInitializer=StaticInitializer_112_GeneralPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 113:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_113_ProFeatureDialog, StaticInitializer=StaticInitializer_113_ProFeatureDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 114:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { StaticInitializer=StaticInitializer_114_Interaction };
                ((XamlUserType)xamlType).AddMemberName("Behaviors");
                break;
            case 115:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObjectCollection")) { StaticInitializer=StaticInitializer_115_BehaviorCollection, CollectionAdd=VectorAdd_115_BehaviorCollection };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 116:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 117:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior`1<Microsoft.UI.Xaml.UIElement>")) { Activator=Activate_117_ScrollParentWhenHoldingControlBehavior, StaticInitializer=StaticInitializer_117_ScrollParentWhenHoldingControlBehavior };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 118:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior")) { StaticInitializer=StaticInitializer_118_Behavior };
                ((XamlUserType)xamlType).AddMemberName("AssociatedObject");
                break;
            case 119:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { StaticInitializer=StaticInitializer_119_Behavior };
                ((XamlUserType)xamlType).AddMemberName("AssociatedObject");
                break;
            case 120:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_120_MainActionView, StaticInitializer=StaticInitializer_120_MainActionView };
                ((XamlUserType)xamlType).AddMemberName("Description");
                ((XamlUserType)xamlType).AddMemberName("Header");
                ((XamlUserType)xamlType).AddMemberName("HeaderIcon");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 121:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_121_MainActionsPage, StaticInitializer=StaticInitializer_121_MainActionsPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 122:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { StaticInitializer=StaticInitializer_122_ExpanderHelpers };
                ((XamlUserType)xamlType).AddMemberName("FillGrid");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 123:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_123_MainMenuContentPaddingConverter, StaticInitializer=StaticInitializer_123_MainMenuContentPaddingConverter };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 124:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector")) { Activator=Activate_124_MainMenuPageItemTemplateSelector, StaticInitializer=StaticInitializer_124_MainMenuPageItemTemplateSelector };
                ((XamlUserType)xamlType).AddMemberName("PageTemplate");
                ((XamlUserType)xamlType).AddMemberName("SeperatorTemplate");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 125:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItemBase")) { Activator=Activate_125_NavigationViewItem, StaticInitializer=StaticInitializer_125_NavigationViewItem };
                ((XamlUserType)xamlType).AddMemberName("SelectsOnInvoked");
                ((XamlUserType)xamlType).AddMemberName("Icon");
                ((XamlUserType)xamlType).AddMemberName("CompactPaneLength");
                ((XamlUserType)xamlType).AddMemberName("HasUnrealizedChildren");
                ((XamlUserType)xamlType).AddMemberName("InfoBadge");
                ((XamlUserType)xamlType).AddMemberName("IsChildSelected");
                ((XamlUserType)xamlType).AddMemberName("IsExpanded");
                ((XamlUserType)xamlType).AddMemberName("MenuItems");
                ((XamlUserType)xamlType).AddMemberName("MenuItemsSource");
                break;
            case 126:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl")) { StaticInitializer=StaticInitializer_126_NavigationViewItemBase };
                ((XamlUserType)xamlType).AddMemberName("IsSelected");
                break;
            case 127:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control")) { StaticInitializer=StaticInitializer_127_InfoBadge };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 128:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItemBase")) { Activator=Activate_128_NavigationViewItemSeparator, StaticInitializer=StaticInitializer_128_NavigationViewItemSeparator };
                break;
            case 129:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl")) { Activator=Activate_129_NavigationView, StaticInitializer=StaticInitializer_129_NavigationView };
                ((XamlUserType)xamlType).AddMemberName("FooterMenuItemsSource");
                ((XamlUserType)xamlType).AddMemberName("IsBackButtonVisible");
                ((XamlUserType)xamlType).AddMemberName("IsPaneVisible");
                ((XamlUserType)xamlType).AddMemberName("IsSettingsVisible");
                ((XamlUserType)xamlType).AddMemberName("IsTitleBarAutoPaddingEnabled");
                ((XamlUserType)xamlType).AddMemberName("MenuItemTemplateSelector");
                ((XamlUserType)xamlType).AddMemberName("MenuItemsSource");
                ((XamlUserType)xamlType).AddMemberName("OpenPaneLength");
                ((XamlUserType)xamlType).AddMemberName("PaneDisplayMode");
                ((XamlUserType)xamlType).AddMemberName("Header");
                ((XamlUserType)xamlType).AddMemberName("AlwaysShowHeader");
                ((XamlUserType)xamlType).AddMemberName("AutoSuggestBox");
                ((XamlUserType)xamlType).AddMemberName("CompactModeThresholdWidth");
                ((XamlUserType)xamlType).AddMemberName("CompactPaneLength");
                ((XamlUserType)xamlType).AddMemberName("ContentOverlay");
                ((XamlUserType)xamlType).AddMemberName("DisplayMode");
                ((XamlUserType)xamlType).AddMemberName("ExpandedModeThresholdWidth");
                ((XamlUserType)xamlType).AddMemberName("FooterMenuItems");
                ((XamlUserType)xamlType).AddMemberName("HeaderTemplate");
                ((XamlUserType)xamlType).AddMemberName("IsBackEnabled");
                ((XamlUserType)xamlType).AddMemberName("IsPaneOpen");
                ((XamlUserType)xamlType).AddMemberName("IsPaneToggleButtonVisible");
                ((XamlUserType)xamlType).AddMemberName("MenuItemContainerStyle");
                ((XamlUserType)xamlType).AddMemberName("MenuItemContainerStyleSelector");
                ((XamlUserType)xamlType).AddMemberName("MenuItemTemplate");
                ((XamlUserType)xamlType).AddMemberName("MenuItems");
                ((XamlUserType)xamlType).AddMemberName("OverflowLabelMode");
                ((XamlUserType)xamlType).AddMemberName("PaneCustomContent");
                ((XamlUserType)xamlType).AddMemberName("PaneFooter");
                ((XamlUserType)xamlType).AddMemberName("PaneHeader");
                ((XamlUserType)xamlType).AddMemberName("PaneTitle");
                ((XamlUserType)xamlType).AddMemberName("PaneToggleButtonStyle");
                ((XamlUserType)xamlType).AddMemberName("SelectedItem");
                ((XamlUserType)xamlType).AddMemberName("SelectionFollowsFocus");
                ((XamlUserType)xamlType).AddMemberName("SettingsItem");
                ((XamlUserType)xamlType).AddMemberName("ShoulderNavigationEnabled");
                ((XamlUserType)xamlType).AddMemberName("TemplateSettings");
                break;
            case 130:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_130_NavigationViewBackButtonVisible };
                ((XamlUserType)xamlType).AddEnumValue("Collapsed", global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible.Collapsed);
                ((XamlUserType)xamlType).AddEnumValue("Visible", global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible.Visible);
                ((XamlUserType)xamlType).AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible.Auto);
                break;
            case 131:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_131_NavigationViewPaneDisplayMode };
                ((XamlUserType)xamlType).AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.Auto);
                ((XamlUserType)xamlType).AddEnumValue("Left", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.Left);
                ((XamlUserType)xamlType).AddEnumValue("Top", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.Top);
                ((XamlUserType)xamlType).AddEnumValue("LeftCompact", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.LeftCompact);
                ((XamlUserType)xamlType).AddEnumValue("LeftMinimal", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.LeftMinimal);
                break;
            case 132:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 133:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_133_NavigationViewDisplayMode };
                ((XamlUserType)xamlType).AddEnumValue("Minimal", global::Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode.Minimal);
                ((XamlUserType)xamlType).AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode.Compact);
                ((XamlUserType)xamlType).AddEnumValue("Expanded", global::Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode.Expanded);
                break;
            case 134:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_134_NavigationViewOverflowLabelMode };
                ((XamlUserType)xamlType).AddEnumValue("MoreLabel", global::Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode.MoreLabel);
                ((XamlUserType)xamlType).AddEnumValue("NoLabel", global::Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode.NoLabel);
                break;
            case 135:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_135_NavigationViewSelectionFollowsFocus };
                ((XamlUserType)xamlType).AddEnumValue("Disabled", global::Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus.Disabled);
                ((XamlUserType)xamlType).AddEnumValue("Enabled", global::Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus.Enabled);
                break;
            case 136:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_136_NavigationViewShoulderNavigationEnabled };
                ((XamlUserType)xamlType).AddEnumValue("WhenSelectionFollowsFocus", global::Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled.WhenSelectionFollowsFocus);
                ((XamlUserType)xamlType).AddEnumValue("Always", global::Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled.Always);
                ((XamlUserType)xamlType).AddEnumValue("Never", global::Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled.Never);
                break;
            case 137:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { StaticInitializer=StaticInitializer_137_NavigationViewTemplateSettings };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 138:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control")) { Activator=Activate_138_BreadcrumbBar, StaticInitializer=StaticInitializer_138_BreadcrumbBar };
                ((XamlUserType)xamlType).AddMemberName("ItemsSource");
                ((XamlUserType)xamlType).AddMemberName("ItemTemplate");
                break;
            case 139:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_139_MainMenuAuxiliaryControlsContentTemplateConverter, StaticInitializer=StaticInitializer_139_MainMenuAuxiliaryControlsContentTemplateConverter };
                ((XamlUserType)xamlType).AddMemberName("DefaultTemplate");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 140:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_140_MainMenuPage, StaticInitializer=StaticInitializer_140_MainMenuPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 141:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Media.SystemBackdrop")) { Activator=Activate_141_MicaBackdrop, StaticInitializer=StaticInitializer_141_MicaBackdrop };
                ((XamlUserType)xamlType).AddMemberName("Kind");
                break;
            case 142:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 143:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_143_MicaKind };
                ((XamlUserType)xamlType).AddEnumValue("Base", global::Microsoft.UI.Composition.SystemBackdrops.MicaKind.Base);
                ((XamlUserType)xamlType).AddEnumValue("BaseAlt", global::Microsoft.UI.Composition.SystemBackdrops.MicaKind.BaseAlt);
                break;
            case 144:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_144_TitleBarView, StaticInitializer=StaticInitializer_144_TitleBarView };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 145:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Window")) { Activator=Activate_145_MainWindow, StaticInitializer=StaticInitializer_145_MainWindow };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 146:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_146_PostActionView, StaticInitializer=StaticInitializer_146_PostActionView };
                ((XamlUserType)xamlType).AddMemberName("ActionVerb");
                ((XamlUserType)xamlType).AddMemberName("Description");
                ((XamlUserType)xamlType).AddMemberName("Header");
                ((XamlUserType)xamlType).AddMemberName("HeaderIcon");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 147:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_147_PostActionsPage, StaticInitializer=StaticInitializer_147_PostActionsPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 148:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_148_StringFormatConverter, StaticInitializer=StaticInitializer_148_StringFormatConverter };
                break;
            case 149:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_149_PreActionView, StaticInitializer=StaticInitializer_149_PreActionView };
                ((XamlUserType)xamlType).AddMemberName("ActionVerb");
                ((XamlUserType)xamlType).AddMemberName("Description");
                ((XamlUserType)xamlType).AddMemberName("Header");
                ((XamlUserType)xamlType).AddMemberName("HeaderIcon");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 150:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_150_PreActionsPage, StaticInitializer=StaticInitializer_150_PreActionsPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 151:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_151_AllowDeferVisibilityConverter, StaticInitializer=StaticInitializer_151_AllowDeferVisibilityConverter };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 152:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_152_EnumToDisplayNameConverter, StaticInitializer=StaticInitializer_152_EnumToDisplayNameConverter };
                break;
            case 153:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_153_EditProcessDialog, StaticInitializer=StaticInitializer_153_EditProcessDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 154:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_154_ProcessesPage, StaticInitializer=StaticInitializer_154_ProcessesPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 155:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Primitives.RangeBase")) { Activator=Activate_155_ProgressBar, StaticInitializer=StaticInitializer_155_ProgressBar };
                ((XamlUserType)xamlType).AddMemberName("IsIndeterminate");
                ((XamlUserType)xamlType).AddMemberName("ShowError");
                ((XamlUserType)xamlType).AddMemberName("ShowPaused");
                ((XamlUserType)xamlType).AddMemberName("TemplateSettings");
                break;
            case 156:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 157:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { StaticInitializer=StaticInitializer_157_ProgressBarTemplateSettings };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 158:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_158_ProgressDialog, StaticInitializer=StaticInitializer_158_ProgressDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 159:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement")) { Activator=Activate_159_ItemsRepeater, StaticInitializer=StaticInitializer_159_ItemsRepeater };
                ((XamlUserType)xamlType).SetContentPropertyName("Microsoft.UI.Xaml.Controls.ItemsRepeater.ItemTemplate");
                ((XamlUserType)xamlType).AddMemberName("ItemTemplate");
                ((XamlUserType)xamlType).AddMemberName("Background");
                ((XamlUserType)xamlType).AddMemberName("HorizontalCacheLength");
                ((XamlUserType)xamlType).AddMemberName("ItemTransitionProvider");
                ((XamlUserType)xamlType).AddMemberName("ItemsSource");
                ((XamlUserType)xamlType).AddMemberName("ItemsSourceView");
                ((XamlUserType)xamlType).AddMemberName("Layout");
                ((XamlUserType)xamlType).AddMemberName("VerticalCacheLength");
                break;
            case 160:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 161:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { StaticInitializer=StaticInitializer_161_ItemCollectionTransitionProvider };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 162:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { StaticInitializer=StaticInitializer_162_ItemsSourceView };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 163:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { StaticInitializer=StaticInitializer_163_Layout };
                ((XamlUserType)xamlType).AddMemberName("IndexBasedLayoutOrientation");
                break;
            case 164:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Window")) { Activator=Activate_164_PsadtDocsWindow, StaticInitializer=StaticInitializer_164_PsadtDocsWindow };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 165:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { StaticInitializer=StaticInitializer_165_TextBlockHelpers };
                ((XamlUserType)xamlType).AddMemberName("Text");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 166:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Button")) { Activator=Activate_166_CopyButton, StaticInitializer=StaticInitializer_166_CopyButton };
                break;
            case 167:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_167_PsadtFunctionPage, StaticInitializer=StaticInitializer_167_PsadtFunctionPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 168:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.VirtualizingLayout")) { Activator=Activate_168_StackLayout, StaticInitializer=StaticInitializer_168_StackLayout };
                ((XamlUserType)xamlType).AddMemberName("Spacing");
                ((XamlUserType)xamlType).AddMemberName("Orientation");
                break;
            case 169:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Layout")) { Activator=Activate_169_VirtualizingLayout, StaticInitializer=StaticInitializer_169_VirtualizingLayout };
                break;
            case 170:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_170_IndexBasedLayoutOrientation };
                ((XamlUserType)xamlType).AddEnumValue("None", global::Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation.None);
                ((XamlUserType)xamlType).AddEnumValue("TopToBottom", global::Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation.TopToBottom);
                ((XamlUserType)xamlType).AddEnumValue("LeftToRight", global::Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation.LeftToRight);
                break;
            case 171:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_171_PsadtFunctionsPage, StaticInitializer=StaticInitializer_171_PsadtFunctionsPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 172:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_172_ScriptEditorPage, StaticInitializer=StaticInitializer_172_ScriptEditorPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 173:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_173_WebView2RequiredDialog, StaticInitializer=StaticInitializer_173_WebView2RequiredDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 174:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_174_SnippetsView, StaticInitializer=StaticInitializer_174_SnippetsView };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 175:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_175_BuiltInSnippetsPage, StaticInitializer=StaticInitializer_175_BuiltInSnippetsPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 176:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_176_EditSnippetDialog, StaticInitializer=StaticInitializer_176_EditSnippetDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 177:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_177_FirewallRuleQuickActionPage, StaticInitializer=StaticInitializer_177_FirewallRuleQuickActionPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 178:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_178_QuickActionsPage, StaticInitializer=StaticInitializer_178_QuickActionsPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 179:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_179_SetADTRegistryKeyQuickActionPage, StaticInitializer=StaticInitializer_179_SetADTRegistryKeyQuickActionPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 180:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control")) { Activator=Activate_180_SelectorBar, StaticInitializer=StaticInitializer_180_SelectorBar };
                ((XamlUserType)xamlType).SetContentPropertyName("Microsoft.UI.Xaml.Controls.SelectorBar.Items");
                ((XamlUserType)xamlType).AddMemberName("Items");
                ((XamlUserType)xamlType).AddMemberName("SelectedItem");
                break;
            case 181:
                xamlType = new XamlUserType(this, typeName, realType, null) { StaticInitializer=StaticInitializer_181_IList, CollectionAdd=VectorAdd_181_IList };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 182:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ItemContainer")) { Activator=Activate_182_SelectorBarItem, StaticInitializer=StaticInitializer_182_SelectorBarItem };
                ((XamlUserType)xamlType).SetContentPropertyName("Microsoft.UI.Xaml.Controls.ItemContainer.Child");
                ((XamlUserType)xamlType).AddMemberName("Text");
                ((XamlUserType)xamlType).AddMemberName("Icon");
                break;
            case 183:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control")) { Activator=Activate_183_ItemContainer, StaticInitializer=StaticInitializer_183_ItemContainer };
                ((XamlUserType)xamlType).SetContentPropertyName("Microsoft.UI.Xaml.Controls.ItemContainer.Child");
                ((XamlUserType)xamlType).AddMemberName("Child");
                ((XamlUserType)xamlType).AddMemberName("IsSelected");
                break;
            case 184:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior`1<Microsoft.UI.Xaml.Controls.SelectorBar>")) { Activator=Activate_184_SelectorBarSelectedIndexBehavior, StaticInitializer=StaticInitializer_184_SelectorBarSelectedIndexBehavior };
                ((XamlUserType)xamlType).AddMemberName("SelectedIndex");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 185:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior")) { StaticInitializer=StaticInitializer_185_Behavior };
                ((XamlUserType)xamlType).AddMemberName("AssociatedObject");
                break;
            case 186:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Window")) { Activator=Activate_186_ScriptExplorerWindow, StaticInitializer=StaticInitializer_186_ScriptExplorerWindow };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 187:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_187_VisibilityBaseOnCollectionSizeConverter, StaticInitializer=StaticInitializer_187_VisibilityBaseOnCollectionSizeConverter };
                ((XamlUserType)xamlType).AddMemberName("MaxSize");
                ((XamlUserType)xamlType).AddMemberName("MinSize");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 188:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_188_UserSnippetsPage, StaticInitializer=StaticInitializer_188_UserSnippetsPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 189:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_189_AboutAppView, StaticInitializer=StaticInitializer_189_AboutAppView };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 190:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_190_ActivateLicenseDialog, StaticInitializer=StaticInitializer_190_ActivateLicenseDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 191:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_191_EditRegistryKeyDetectionMethodDialog, StaticInitializer=StaticInitializer_191_EditRegistryKeyDetectionMethodDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 192:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_192_DetectionMethodVisibilityConverter, StaticInitializer=StaticInitializer_192_DetectionMethodVisibilityConverter };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 193:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_193_SettingsPage, StaticInitializer=StaticInitializer_193_SettingsPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 194:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl")) { Activator=Activate_194_SplitButton, StaticInitializer=StaticInitializer_194_SplitButton };
                ((XamlUserType)xamlType).AddMemberName("Command");
                ((XamlUserType)xamlType).AddMemberName("Flyout");
                ((XamlUserType)xamlType).AddMemberName("CommandParameter");
                break;
            case 195:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_195_StartupPage, StaticInitializer=StaticInitializer_195_StartupPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 196:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_196_TemplatePage, StaticInitializer=StaticInitializer_196_TemplatePage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 197:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Trigger")) { Activator=Activate_197_DataTriggerBehavior, StaticInitializer=StaticInitializer_197_DataTriggerBehavior };
                ((XamlUserType)xamlType).SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                ((XamlUserType)xamlType).AddMemberName("Binding");
                ((XamlUserType)xamlType).AddMemberName("Value");
                ((XamlUserType)xamlType).AddMemberName("ComparisonCondition");
                break;
            case 198:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior")) { StaticInitializer=StaticInitializer_198_Trigger };
                ((XamlUserType)xamlType).SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                ((XamlUserType)xamlType).AddMemberName("Actions");
                break;
            case 199:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObjectCollection")) { StaticInitializer=StaticInitializer_199_ActionCollection, CollectionAdd=VectorAdd_199_ActionCollection };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            case 200:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("System.Enum")) { StaticInitializer=StaticInitializer_200_ComparisonConditionType };
                ((XamlUserType)xamlType).AddEnumValue("Equal", global::Microsoft.Xaml.Interactivity.ComparisonConditionType.Equal);
                ((XamlUserType)xamlType).AddEnumValue("NotEqual", global::Microsoft.Xaml.Interactivity.ComparisonConditionType.NotEqual);
                ((XamlUserType)xamlType).AddEnumValue("LessThan", global::Microsoft.Xaml.Interactivity.ComparisonConditionType.LessThan);
                ((XamlUserType)xamlType).AddEnumValue("LessThanOrEqual", global::Microsoft.Xaml.Interactivity.ComparisonConditionType.LessThanOrEqual);
                ((XamlUserType)xamlType).AddEnumValue("GreaterThan", global::Microsoft.Xaml.Interactivity.ComparisonConditionType.GreaterThan);
                ((XamlUserType)xamlType).AddEnumValue("GreaterThanOrEqual", global::Microsoft.Xaml.Interactivity.ComparisonConditionType.GreaterThanOrEqual);
                break;
            case 201:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { Activator=Activate_201_ChangePropertyAction, StaticInitializer=StaticInitializer_201_ChangePropertyAction };
                ((XamlUserType)xamlType).AddMemberName("PropertyName");
                ((XamlUserType)xamlType).AddMemberName("Value");
                ((XamlUserType)xamlType).AddMemberName("TargetObject");
                break;
            case 202:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 203:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_203_TemplatesPage, StaticInitializer=StaticInitializer_203_TemplatesPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 204:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Trigger")) { Activator=Activate_204_EventTriggerBehavior, StaticInitializer=StaticInitializer_204_EventTriggerBehavior };
                ((XamlUserType)xamlType).SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                ((XamlUserType)xamlType).AddMemberName("EventName");
                ((XamlUserType)xamlType).AddMemberName("SourceObject");
                break;
            case 205:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { Activator=Activate_205_InvokeCommandAction, StaticInitializer=StaticInitializer_205_InvokeCommandAction };
                ((XamlUserType)xamlType).AddMemberName("Command");
                ((XamlUserType)xamlType).AddMemberName("CommandParameter");
                ((XamlUserType)xamlType).AddMemberName("InputConverter");
                ((XamlUserType)xamlType).AddMemberName("InputConverterParameter");
                ((XamlUserType)xamlType).AddMemberName("InputConverterLanguage");
                break;
            case 206:
                xamlType = new XamlSystemBaseType(typeName, realType);
                break;
            case 207:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_207_RemoveExeUsingCommandLineView, StaticInitializer=StaticInitializer_207_RemoveExeUsingCommandLineView };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 208:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_208_RemoveMsiUsingProductCodeView, StaticInitializer=StaticInitializer_208_RemoveMsiUsingProductCodeView };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 209:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_209_RemoveMsiUsingProductNameFilterDialog, StaticInitializer=StaticInitializer_209_RemoveMsiUsingProductNameFilterDialog };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 210:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_210_SettingsCardErrorIconBackgroundConverter, StaticInitializer=StaticInitializer_210_SettingsCardErrorIconBackgroundConverter };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 211:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_211_RemoveMsiUsingProductNameFiltersViewV3, StaticInitializer=StaticInitializer_211_RemoveMsiUsingProductNameFiltersViewV3 };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 212:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_212_FiltersEditorModeAsSimpleVisibilityConverter, StaticInitializer=StaticInitializer_212_FiltersEditorModeAsSimpleVisibilityConverter };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 213:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Object")) { Activator=Activate_213_FiltersEditorModeAsAdvancedVisibilityConverter, StaticInitializer=StaticInitializer_213_FiltersEditorModeAsAdvancedVisibilityConverter };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 214:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_214_RemoveMsiUsingProductNameFiltersViewV4, StaticInitializer=StaticInitializer_214_RemoveMsiUsingProductNameFiltersViewV4 };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 215:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_215_RemoveMsiUsingProductNameViewV3, StaticInitializer=StaticInitializer_215_RemoveMsiUsingProductNameViewV3 };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 216:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl")) { Activator=Activate_216_RemoveMsiUsingProductNameViewV4, StaticInitializer=StaticInitializer_216_RemoveMsiUsingProductNameViewV4 };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 217:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector")) { Activator=Activate_217_UpgradeActionContentTemplateSelector, StaticInitializer=StaticInitializer_217_UpgradeActionContentTemplateSelector };
                ((XamlUserType)xamlType).AddMemberName("RemoveMsiUsingProductCodeTemplate");
                ((XamlUserType)xamlType).AddMemberName("RemoveExeUsingCommandLineTemplate");
                ((XamlUserType)xamlType).AddMemberName("RemoveMsiUsingProductNameTemplateV3");
                ((XamlUserType)xamlType).AddMemberName("RemoveMsiUsingProductNameTemplateV4");
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 218:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_218_UpgradeActionPage, StaticInitializer=StaticInitializer_218_UpgradeActionPage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 219:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page")) { Activator=Activate_219_UpgradePage, StaticInitializer=StaticInitializer_219_UpgradePage };
                ((XamlUserType)xamlType).SetIsLocalType();
                break;
            case 220:
                xamlType = new XamlUserType(this, typeName, realType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject")) { Activator=Activate_220_TreeViewNode, StaticInitializer=StaticInitializer_220_TreeViewNode };
                ((XamlUserType)xamlType).AddMemberName("Children");
                ((XamlUserType)xamlType).AddMemberName("Content");
                ((XamlUserType)xamlType).AddMemberName("Depth");
                ((XamlUserType)xamlType).AddMemberName("HasChildren");
                ((XamlUserType)xamlType).AddMemberName("HasUnrealizedChildren");
                ((XamlUserType)xamlType).AddMemberName("IsExpanded");
                ((XamlUserType)xamlType).AddMemberName("Parent");
                ((XamlUserType)xamlType).SetIsBindable();
                break;
            case 221:
                xamlType = new XamlUserType(this, typeName, realType, null) { StaticInitializer=StaticInitializer_221_IList, CollectionAdd=VectorAdd_221_IList };
                ((XamlUserType)xamlType).SetIsReturnTypeStub();
                break;
            }
            return xamlType;
        }
    }
}
