#pragma warning disable 1591
using WinRT;

namespace SelraTix.Toolbox.UI.Intune
{
    public partial class IntuneAppPage : 
        global::Microsoft.UI.Xaml.Controls.Page, 
        global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2605")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTExposedType(typeof(global::WinRT.SelraTix_ToolboxVtableClasses.SelraTix_Toolbox_UI_Intune_EditIntuneAppGroupSelectionDialog_EditIntuneAppGroupSelectionDialog_obj11_BindingsWinRTTypeDetails))]
        [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IDataTemplateExtension")]
        private class IntuneAppPage_obj48_Bindings :
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            IIntuneAppPage_Bindings
        {

            private global::SelraTix.Toolbox.UI.Detection.RegistryDetectionRule dataRoot;

            private bool initialized = false;
            private const int NOT_PHASED = (1 << 31);
            private const int DATA_CHANGED = (1 << 30);

            private bool removedDataContextHandler = false;

            // Fields for each control that has bindings.
            private global::System.WeakReference settingsCardRef;
            private global::Microsoft.UI.Xaml.Controls.TextBlock keyPathText;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem editMenuItem;

            private IntuneAppPage_obj48_BindingsTracking bindingsTracking;

            public IntuneAppPage_obj48_Bindings()
            {
                this.bindingsTracking = new IntuneAppPage_obj48_BindingsTracking(this);
            }

            // IComponentConnector

            public void Connect(int connectionId, global::System.Object target)
            {
                switch (connectionId)
                {
                    case 48:
                    {
                        this.settingsCardRef = new global::System.WeakReference(target.As<global::CommunityToolkit.WinUI.Controls.SettingsCard>());
                        break;
                    }
                    case 49:
                    {
                        this.keyPathText = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    }
                    case 50:
                    {
                        this.editMenuItem = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                        break;
                    }
                    default:
                        break;
                }
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2605")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
                return returnValue;
            }

            public void DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
            {

                if (SetDataRoot(args.NewValue))
                {
                    Update();
                }
            }

            public bool ProcessBinding(uint phase)
            {
                return false;
            }

            // IDataTemplateComponent
            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int returnValue = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)(args.Phase), out returnValue);
                return returnValue;
            }

            public void ResetTemplate()
            {
                Recycle();
            }

            public void ProcessBindings(object item, int itemIndex, int phase, out int nextPhase)
            {
                nextPhase = -1;
                switch (phase)
                {
                    case 0:
                        nextPhase = -1;
                        this.SetDataRoot(item);
                        if (!removedDataContextHandler)
                        {
                            removedDataContextHandler = true;
                            var element = settingsCardRef.Target as global::CommunityToolkit.WinUI.Controls.SettingsCard;
                            if (element != null)
                            {
                                element.DataContextChanged -= this.DataContextChangedHandler;
                            }
                        }


                        this.initialized = true;
                        break;
                }
                Update_(item.As<global::SelraTix.Toolbox.UI.Detection.RegistryDetectionRule>(), 1 << phase);
            }

            // IIntuneAppPage_Bindings

            public void Recycle()
            {
                bindingsTracking.ReleaseAllListeners();
            }

            // IIntuneAppPage_Bindings
            public void Initialize()
            {
                if (!this.initialized)
                {
                    Update();
                }
            }

            public void Update()
            {
                this.Update_(this.dataRoot, NOT_PHASED);
                initialized = true;
            }

            public void StopTracking()
            {
                bindingsTracking.ReleaseAllListeners();
                this.initialized = false;
            }

            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }

            public bool SetDataRoot(global::System.Object newDataRoot)
            {
                bindingsTracking.ReleaseAllListeners();
                if (newDataRoot != null)
                {
                    this.dataRoot = newDataRoot.As<global::SelraTix.Toolbox.UI.Detection.RegistryDetectionRule>();
                    return true;
                }
                return false;
            }

            private void Update_(global::SelraTix.Toolbox.UI.Detection.RegistryDetectionRule obj, int phase)
            {
                this.bindingsTracking.UpdateChildListeners_(obj);
                if (obj is not null)
                {
                    if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                    {
                        Update_Description(obj.Description, phase);
                        Update_DisplayValue(obj.DisplayValue, phase);
                        Update_KeyPath(obj.KeyPath, phase);
                        Update_EditCommand(obj.EditCommand, phase);
                    }
                }
            }

            // Description, Binding {48}
            private void Update_Description(global::System.String obj, int phase)
            {
                // (CommunityToolkit.WinUI.Controls.SettingsCard) target.Description ;

                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    if (settingsCardRef.Target as global::CommunityToolkit.WinUI.Controls.SettingsCard != null)
                    {
                        XamlBindingSetters.Set_CommunityToolkit_WinUI_Controls_SettingsCard_Description((settingsCardRef.Target as global::CommunityToolkit.WinUI.Controls.SettingsCard), obj, null);
                    }
                }
            }
            // DisplayValue, Binding {48}
            private void Update_DisplayValue(global::System.String obj, int phase)
            {
                // (CommunityToolkit.WinUI.Controls.SettingsCard) target.Header ;

                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    if (settingsCardRef.Target as global::CommunityToolkit.WinUI.Controls.SettingsCard != null)
                    {
                        XamlBindingSetters.Set_CommunityToolkit_WinUI_Controls_SettingsCard_Header((settingsCardRef.Target as global::CommunityToolkit.WinUI.Controls.SettingsCard), obj, null);
                    }
                }
            }
            // KeyPath, Binding {49}
            private void Update_KeyPath(global::System.String obj, int phase)
            {
                // (Microsoft.UI.Xaml.Controls.TextBlock) target.Text ;

                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.keyPathText, obj, null);
                }
            }
            // EditCommand, Binding {50}
            private void Update_EditCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                
                this.bindingsTracking.UpdateChildListeners_EditCommand(obj);
                // (Microsoft.UI.Xaml.Controls.MenuFlyoutItem) target.Command ;

                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(this.editMenuItem, obj, null);
                }
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2605")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private class IntuneAppPage_obj48_BindingsTracking
            {
                global::System.WeakReference<IntuneAppPage_obj48_Bindings> weakRefToBindingObj; 

                public IntuneAppPage_obj48_BindingsTracking (IntuneAppPage_obj48_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<IntuneAppPage_obj48_Bindings>(obj);
                }

                public IntuneAppPage_obj48_Bindings TryGetBindingObject()
                {
                    IntuneAppPage_obj48_Bindings bindingObject = null;
                    if (weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindingObject);
                        if (bindingObject == null)
                        {
                            weakRefToBindingObj = null;
                            ReleaseAllListeners();
                        }
                    }
                    return bindingObject;
                }

                public void ReleaseAllListeners()
                {
                    UpdateChildListeners_(null);
                    UpdateChildListeners_EditCommand(null);
                }

                public void PropertyChanged_(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    IntuneAppPage_obj48_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        string propName = e.PropertyName;
                        var source = sender as global::SelraTix.Toolbox.UI.Detection.RegistryDetectionRule;
                        if (string.IsNullOrEmpty(propName))
                        {
                            if (source != null)
                            {
                                bindings.Update_Description(source.Description, DATA_CHANGED);
                                bindings.Update_DisplayValue(source.DisplayValue, DATA_CHANGED);
                                bindings.Update_KeyPath(source.KeyPath, DATA_CHANGED);
                                bindings.Update_EditCommand(source.EditCommand, DATA_CHANGED);
                            }
                        }
                        else
                        {
                            switch(propName)
                            {
                                case "Description":
                                    if (source != null)
                                    {
                                        bindings.Update_Description(source.Description, DATA_CHANGED);
                                    }
                                    break;
                                case "DisplayValue":
                                    if (source != null)
                                    {
                                        bindings.Update_DisplayValue(source.DisplayValue, DATA_CHANGED);
                                    }
                                    break;
                                case "KeyPath":
                                    if (source != null)
                                    {
                                        bindings.Update_KeyPath(source.KeyPath, DATA_CHANGED);
                                    }
                                    break;
                                case "EditCommand":
                                    if (source != null)
                                    {
                                        bindings.Update_EditCommand(source.EditCommand, DATA_CHANGED);
                                    }
                                    break;
                            }
                        }
                    }
                }

                public void UpdateChildListeners_(global::SelraTix.Toolbox.UI.Detection.RegistryDetectionRule obj)
                {
                    IntuneAppPage_obj48_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        if (bindings.dataRoot != null)
                        {
                            bindings.dataRoot.PropertyChanged -= PropertyChanged_;
                        }

                        if (obj != null)
                        {
                            bindings.dataRoot = obj;
                            obj.PropertyChanged += PropertyChanged_;
                        }
                    }
                }
                public void PropertyChanged_EditCommand(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    IntuneAppPage_obj48_Bindings bindings = TryGetBindingObject();
                }


                global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand cache_EditCommand;
                public void UpdateChildListeners_EditCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj)
                {
                    if (obj != cache_EditCommand)
                    {
                        if (cache_EditCommand != null)
                        {
                            cache_EditCommand.PropertyChanged -= PropertyChanged_EditCommand;
                            cache_EditCommand = null;
                        }
                        if (obj != null)
                        {
                            cache_EditCommand = obj;
                            obj.PropertyChanged += PropertyChanged_EditCommand;
                        }
                    }
                }
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2605")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTExposedType(typeof(global::WinRT.SelraTix_ToolboxVtableClasses.SelraTix_Toolbox_UI_Intune_EditIntuneAppGroupSelectionDialog_EditIntuneAppGroupSelectionDialog_obj11_BindingsWinRTTypeDetails))]
        [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IDataTemplateExtension")]
        private class IntuneAppPage_obj52_Bindings :
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            IIntuneAppPage_Bindings
        {

            private global::SelraTix.Toolbox.UI.Detection.FileDetectionRule dataRoot;

            private bool initialized = false;
            private const int NOT_PHASED = (1 << 31);
            private const int DATA_CHANGED = (1 << 30);

            private bool removedDataContextHandler = false;

            // Fields for each control that has bindings.
            private global::System.WeakReference settingsCardRef;
            private global::Microsoft.UI.Xaml.Controls.TextBlock pathText;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem editMenuItem;

            private IntuneAppPage_obj52_BindingsTracking bindingsTracking;

            public IntuneAppPage_obj52_Bindings()
            {
                this.bindingsTracking = new IntuneAppPage_obj52_BindingsTracking(this);
            }

            // IComponentConnector

            public void Connect(int connectionId, global::System.Object target)
            {
                switch (connectionId)
                {
                    case 52:
                    {
                        this.settingsCardRef = new global::System.WeakReference(target.As<global::CommunityToolkit.WinUI.Controls.SettingsCard>());
                        break;
                    }
                    case 53:
                    {
                        this.pathText = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    }
                    case 54:
                    {
                        this.editMenuItem = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                        break;
                    }
                    default:
                        break;
                }
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2605")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
                return returnValue;
            }

            public void DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
            {

                if (SetDataRoot(args.NewValue))
                {
                    Update();
                }
            }

            public bool ProcessBinding(uint phase)
            {
                return false;
            }

            // IDataTemplateComponent
            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int returnValue = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)(args.Phase), out returnValue);
                return returnValue;
            }

            public void ResetTemplate()
            {
                Recycle();
            }

            public void ProcessBindings(object item, int itemIndex, int phase, out int nextPhase)
            {
                nextPhase = -1;
                switch (phase)
                {
                    case 0:
                        nextPhase = -1;
                        this.SetDataRoot(item);
                        if (!removedDataContextHandler)
                        {
                            removedDataContextHandler = true;
                            var element = settingsCardRef.Target as global::CommunityToolkit.WinUI.Controls.SettingsCard;
                            if (element != null)
                            {
                                element.DataContextChanged -= this.DataContextChangedHandler;
                            }
                        }


                        this.initialized = true;
                        break;
                }
                Update_(item.As<global::SelraTix.Toolbox.UI.Detection.FileDetectionRule>(), 1 << phase);
            }

            // IIntuneAppPage_Bindings

            public void Recycle()
            {
                bindingsTracking.ReleaseAllListeners();
            }

            // IIntuneAppPage_Bindings
            public void Initialize()
            {
                if (!this.initialized)
                {
                    Update();
                }
            }

            public void Update()
            {
                this.Update_(this.dataRoot, NOT_PHASED);
                initialized = true;
            }

            public void StopTracking()
            {
                bindingsTracking.ReleaseAllListeners();
                this.initialized = false;
            }

            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }

            public bool SetDataRoot(global::System.Object newDataRoot)
            {
                bindingsTracking.ReleaseAllListeners();
                if (newDataRoot != null)
                {
                    this.dataRoot = newDataRoot.As<global::SelraTix.Toolbox.UI.Detection.FileDetectionRule>();
                    return true;
                }
                return false;
            }

            private void Update_(global::SelraTix.Toolbox.UI.Detection.FileDetectionRule obj, int phase)
            {
                this.bindingsTracking.UpdateChildListeners_(obj);
                if (obj is not null)
                {
                    if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                    {
                        Update_Description(obj.Description, phase);
                        Update_DisplayValue(obj.DisplayValue, phase);
                        Update_Path(obj.Path, phase);
                        Update_EditCommand(obj.EditCommand, phase);
                    }
                }
            }

            // Description, Binding {52}
            private void Update_Description(global::System.String obj, int phase)
            {
                // (CommunityToolkit.WinUI.Controls.SettingsCard) target.Description ;

                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    if (settingsCardRef.Target as global::CommunityToolkit.WinUI.Controls.SettingsCard != null)
                    {
                        XamlBindingSetters.Set_CommunityToolkit_WinUI_Controls_SettingsCard_Description((settingsCardRef.Target as global::CommunityToolkit.WinUI.Controls.SettingsCard), obj, null);
                    }
                }
            }
            // DisplayValue, Binding {52}
            private void Update_DisplayValue(global::System.String obj, int phase)
            {
                // (CommunityToolkit.WinUI.Controls.SettingsCard) target.Header ;

                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    if (settingsCardRef.Target as global::CommunityToolkit.WinUI.Controls.SettingsCard != null)
                    {
                        XamlBindingSetters.Set_CommunityToolkit_WinUI_Controls_SettingsCard_Header((settingsCardRef.Target as global::CommunityToolkit.WinUI.Controls.SettingsCard), obj, null);
                    }
                }
            }
            // Path, Binding {53}
            private void Update_Path(global::System.String obj, int phase)
            {
                // (Microsoft.UI.Xaml.Controls.TextBlock) target.Text ;

                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.pathText, obj, null);
                }
            }
            // EditCommand, Binding {54}
            private void Update_EditCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                
                this.bindingsTracking.UpdateChildListeners_EditCommand(obj);
                // (Microsoft.UI.Xaml.Controls.MenuFlyoutItem) target.Command ;

                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(this.editMenuItem, obj, null);
                }
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2605")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private class IntuneAppPage_obj52_BindingsTracking
            {
                global::System.WeakReference<IntuneAppPage_obj52_Bindings> weakRefToBindingObj; 

                public IntuneAppPage_obj52_BindingsTracking (IntuneAppPage_obj52_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<IntuneAppPage_obj52_Bindings>(obj);
                }

                public IntuneAppPage_obj52_Bindings TryGetBindingObject()
                {
                    IntuneAppPage_obj52_Bindings bindingObject = null;
                    if (weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindingObject);
                        if (bindingObject == null)
                        {
                            weakRefToBindingObj = null;
                            ReleaseAllListeners();
                        }
                    }
                    return bindingObject;
                }

                public void ReleaseAllListeners()
                {
                    UpdateChildListeners_(null);
                    UpdateChildListeners_EditCommand(null);
                }

                public void PropertyChanged_(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    IntuneAppPage_obj52_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        string propName = e.PropertyName;
                        var source = sender as global::SelraTix.Toolbox.UI.Detection.FileDetectionRule;
                        if (string.IsNullOrEmpty(propName))
                        {
                            if (source != null)
                            {
                                bindings.Update_Description(source.Description, DATA_CHANGED);
                                bindings.Update_DisplayValue(source.DisplayValue, DATA_CHANGED);
                                bindings.Update_Path(source.Path, DATA_CHANGED);
                                bindings.Update_EditCommand(source.EditCommand, DATA_CHANGED);
                            }
                        }
                        else
                        {
                            switch(propName)
                            {
                                case "Description":
                                    if (source != null)
                                    {
                                        bindings.Update_Description(source.Description, DATA_CHANGED);
                                    }
                                    break;
                                case "DisplayValue":
                                    if (source != null)
                                    {
                                        bindings.Update_DisplayValue(source.DisplayValue, DATA_CHANGED);
                                    }
                                    break;
                                case "Path":
                                    if (source != null)
                                    {
                                        bindings.Update_Path(source.Path, DATA_CHANGED);
                                    }
                                    break;
                                case "EditCommand":
                                    if (source != null)
                                    {
                                        bindings.Update_EditCommand(source.EditCommand, DATA_CHANGED);
                                    }
                                    break;
                            }
                        }
                    }
                }

                public void UpdateChildListeners_(global::SelraTix.Toolbox.UI.Detection.FileDetectionRule obj)
                {
                    IntuneAppPage_obj52_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        if (bindings.dataRoot != null)
                        {
                            bindings.dataRoot.PropertyChanged -= PropertyChanged_;
                        }

                        if (obj != null)
                        {
                            bindings.dataRoot = obj;
                            obj.PropertyChanged += PropertyChanged_;
                        }
                    }
                }
                public void PropertyChanged_EditCommand(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    IntuneAppPage_obj52_Bindings bindings = TryGetBindingObject();
                }


                global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand cache_EditCommand;
                public void UpdateChildListeners_EditCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj)
                {
                    if (obj != cache_EditCommand)
                    {
                        if (cache_EditCommand != null)
                        {
                            cache_EditCommand.PropertyChanged -= PropertyChanged_EditCommand;
                            cache_EditCommand = null;
                        }
                        if (obj != null)
                        {
                            cache_EditCommand = obj;
                            obj.PropertyChanged += PropertyChanged_EditCommand;
                        }
                    }
                }
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2605")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTExposedType(typeof(global::WinRT.SelraTix_ToolboxVtableClasses.SelraTix_Toolbox_UI_Intune_EditIntuneAppGroupSelectionDialog_EditIntuneAppGroupSelectionDialog_obj11_BindingsWinRTTypeDetails))]
        [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IDataTemplateExtension")]
        private partial class IntuneAppPage_obj56_Bindings :
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            IIntuneAppPage_Bindings
        {

            private global::SelraTix.Toolbox.UI.Detection.ScriptDetectionRule dataRoot;

            private bool initialized = false;
            private const int NOT_PHASED = (1 << 31);
            private const int DATA_CHANGED = (1 << 30);

            private global::Microsoft.UI.Xaml.ResourceDictionary localResources;
            private global::System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement> converterLookupRoot;
            private bool removedDataContextHandler = false;

            // Fields for each control that has bindings.
            private global::System.WeakReference stackPanelRef;
            private global::CommunityToolkit.WinUI.Controls.SettingsCard settingsCard;
            private global::CommunityToolkit.WinUI.Controls.SettingsCard twoWaySettingsCard;
            private global::SelraTix.WinUI.Commons.Controls.ReadOnlyTextBox readOnlyValueBox;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem editMenuItem;

            private IntuneAppPage_obj56_BindingsTracking bindingsTracking;

            public IntuneAppPage_obj56_Bindings()
            {
                this.bindingsTracking = new IntuneAppPage_obj56_BindingsTracking(this);
            }

            // IComponentConnector

            public void Connect(int connectionId, global::System.Object target)
            {
                switch (connectionId)
                {
                    case 56:
                    {
                        this.stackPanelRef = new global::System.WeakReference(target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>());
                        break;
                    }
                    case 57:
                    {
                        this.settingsCard = target.As<global::CommunityToolkit.WinUI.Controls.SettingsCard>();
                        break;
                    }
                    case 58:
                    {
                        this.twoWaySettingsCard = target.As<global::CommunityToolkit.WinUI.Controls.SettingsCard>();
                        bindingsTracking.RegisterTwoWayListener_58(this.twoWaySettingsCard);

                        break;
                    }
                    case 59:
                    {
                        this.readOnlyValueBox = target.As<global::SelraTix.WinUI.Commons.Controls.ReadOnlyTextBox>();
                        break;
                    }
                    case 60:
                    {
                        this.editMenuItem = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                        break;
                    }
                    default:
                        break;
                }
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2605")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
                return returnValue;
            }

            public void DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
            {

                if (SetDataRoot(args.NewValue))
                {
                    Update();
                }
            }

            public bool ProcessBinding(uint phase)
            {
                return false;
            }

            // IDataTemplateComponent
            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int returnValue = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)(args.Phase), out returnValue);
                return returnValue;
            }

            public void ResetTemplate()
            {
                Recycle();
            }

            public void ProcessBindings(object item, int itemIndex, int phase, out int nextPhase)
            {
                nextPhase = -1;
                switch (phase)
                {
                    case 0:
                        nextPhase = -1;
                        this.SetDataRoot(item);
                        if (!removedDataContextHandler)
                        {
                            removedDataContextHandler = true;
                            var element = stackPanelRef.Target as global::Microsoft.UI.Xaml.Controls.StackPanel;
                            if (element != null)
                            {
                                element.DataContextChanged -= this.DataContextChangedHandler;
                            }
                        }


                        this.initialized = true;
                        break;
                }
                Update_(item.As<global::SelraTix.Toolbox.UI.Detection.ScriptDetectionRule>(), 1 << phase);
            }

            // IIntuneAppPage_Bindings

            public void Recycle()
            {
                bindingsTracking.ReleaseAllListeners();
            }

            // IIntuneAppPage_Bindings
            public void Initialize()
            {
                if (!this.initialized)
                {
                    Update();
                }
            }

            public void Update()
            {
                this.Update_(this.dataRoot, NOT_PHASED);
                initialized = true;
            }

            public void StopTracking()
            {
                bindingsTracking.ReleaseAllListeners();
                this.initialized = false;
            }

            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }

            public bool SetDataRoot(global::System.Object newDataRoot)
            {
                bindingsTracking.ReleaseAllListeners();
                if (newDataRoot != null)
                {
                    this.dataRoot = newDataRoot.As<global::SelraTix.Toolbox.UI.Detection.ScriptDetectionRule>();
                    return true;
                }
                return false;
            }

            public void SetConverterLookupRoot(global::Microsoft.UI.Xaml.FrameworkElement rootElement)
            {
                converterLookupRoot = new global::System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement>(rootElement);
            }
            public global::Microsoft.UI.Xaml.Data.IValueConverter LookupConverter(string key)
            {
                if (localResources == null)
                {
                    converterLookupRoot.TryGetTarget(out global::Microsoft.UI.Xaml.FrameworkElement root);
                    localResources = root.Resources;
                    converterLookupRoot = null;
                }
                return (localResources.ContainsKey(key)
                        ? localResources[key]
                        : global::Microsoft.UI.Xaml.Application.Current.Resources[key]) as global::Microsoft.UI.Xaml.Data.IValueConverter;
            }


            private void Update_(global::SelraTix.Toolbox.UI.Detection.ScriptDetectionRule obj, int phase)
            {
                this.bindingsTracking.UpdateChildListeners_(obj);
                if (obj is not null)
                {
                    if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                    {
                        Update_Description(obj.Description, phase);
                        Update_DisplayValue(obj.DisplayValue, phase);
                        Update_DetectionScript(obj.DetectionScript, phase);
                        Update_EditCommand(obj.EditCommand, phase);
                    }
                }
            }
        }
    }
}
#pragma warning restore 1591
