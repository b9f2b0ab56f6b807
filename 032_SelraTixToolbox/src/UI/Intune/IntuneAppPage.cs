/*
 * Binds an app page's markup to its data. One bindings class serves a data template whose source
 * is a ScriptDetectionRule; another stores the page's named elements as they are handed over by
 * connection id. For the template, a tracking object subscribes to the rule's PropertyChanged
 * event and maps each property name to an Update_ method. That method pushes the value, sometimes
 * through a converter looked up by key, into a SettingsCard, a TextBox or a MenuFlyoutItem. The
 * card's Visibility flows the other way, converted back into a string and written to the rule's
 * DetectionScript, and warning 1591 is disabled for the whole file.
 */
#pragma warning disable 1591

using WinRT;

namespace SelraTix.Toolbox.UI.Intune
{
    public partial class IntuneAppPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        private partial class IntuneAppPage_obj56_Bindings : global::Microsoft.UI.Xaml.IDataTemplateExtension, global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent, global::Microsoft.UI.Xaml.Markup.IComponentConnector, IIntuneAppPage_Bindings
        {
            /// <summary>
            /// Update_Description
            /// </summary>
            private void Update_Description(string obj, int phase)
            {
                // The mask joins phase 0 (bit 0), NOT_PHASED (bit 31) and DATA_CHANGED (bit 30),
                // and the update runs if phase shares any of those bits. For example,
                // PropertyChanged_ passes DATA_CHANGED, 1073741824, which survives the AND, so the
                // card is updated. A phase of 2 (bit 1 only) ANDs to 0 and leaves the card
                // unchanged.
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // The description string reaches the card unchanged, with no converter in
                    // between.
                    XamlBindingSetters.Set_CommunityToolkit_WinUI_Controls_SettingsCard_Description(this.settingsCard, obj, null);
                }
            }
            /// <summary>
            /// Update_DisplayValue
            /// </summary>
            private void Update_DisplayValue(string obj, int phase)
            {
                // Uses the same phase rule as Update_Description; only the target property
                // differs.
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // The rule's DisplayValue feeds the card's Header property, not a property of
                    // the same name.
                    XamlBindingSetters.Set_CommunityToolkit_WinUI_Controls_SettingsCard_Header(this.settingsCard, obj, null);
                }
            }
            /// <summary>
            /// Update_DetectionScript
            /// </summary>
            private void Update_DetectionScript(string obj, int phase)
            {
                // One source value drives two targets. Both are set inside the same phase check,
                // so a single update changes both or neither.
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // The converter is fetched by key through LookupConverter on every call and
                    // given the script string with Visibility as the target type and no parameter
                    // or language. The result is unboxed to Visibility, so a converter that
                    // returns any other type makes this line throw InvalidCastException.
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.twoWaySettingsCard, (global::Microsoft.UI.Xaml.Visibility)LookupConverter("VisibileIfContentSetConverter").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
                    // The text box receives the converted text rather than the raw script. The
                    // cast to string throws if the converter returns a non-string object; a null
                    // result passes through as null.
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBox_Text(this.readOnlyValueBox, (string)LookupConverter("TabToSpacesConverter").Convert(obj, typeof(string), null, null), null);
                }
            }
            /// <summary>
            /// Update_EditCommand
            /// </summary>
            private void Update_EditCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                // Listener bookkeeping runs before the phase test, so the command subscription
                // follows the newest command object even on a phase where the menu item is not
                // updated.
                this.bindingsTracking.UpdateChildListeners_EditCommand(obj);
                // Uses the same phase mask as the other Update_ methods.
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // The command object itself is assigned, so the menu item invokes whichever
                    // command the rule exposes at the time of this update.
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_MenuFlyoutItem_Command(this.editMenuItem, obj, null);
                }
            }
            /// <summary>
            /// Writes the card's visibility back into the rule's DetectionScript, the reverse
            /// direction of Update_DetectionScript. It is called from the Visibility callback
            /// registered by the tracking object.
            /// </summary>
            private void UpdateTwoWay_58_Visibility()
            {
                // Nothing is written before initialized is set or while no rule is attached, so
                // visibility changes seen during setup leave the source untouched.
                if (this.initialized && this.dataRoot != null)
                {
                    // ConvertBack receives the current Visibility and is asked for a string.
                    // Whatever it returns, null included, replaces DetectionScript, so the round
                    // trip depends on how that converter maps each Visibility value back to text.
                    this.dataRoot.DetectionScript = (string)LookupConverter("VisibileIfContentSetConverter").ConvertBack(this.twoWaySettingsCard.Visibility, typeof(string), null, null);
                }
            }
            
            /// <summary>
            /// Holds the event subscriptions for the template bindings: the rule's PropertyChanged,
            /// the EditCommand's PropertyChanged and the card's Visibility callback. Every handler
            /// first recovers the bindings object through a weak reference and does nothing if that
            /// object has been collected.
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2605")]
            [global::System.Diagnostics.DebuggerNonUserCode]
            private class IntuneAppPage_obj56_BindingsTracking
            {
                /// <summary>
                /// Weak, so handlers held by the rule, the command or the card do not keep the
                /// bindings object and its elements alive. The field is set to null once the target
                /// is found to be gone.
                /// </summary>
                private global::System.WeakReference<IntuneAppPage_obj56_Bindings> weakRefToBindingObj; 
                /// <summary>
                /// The command currently subscribed to. It is compared by reference so that the
                /// same command is never subscribed twice.
                /// </summary>
                private global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand cache_EditCommand;
                
                /// <summary>
                /// Only the weak reference is created here. No listener is attached until
                /// UpdateChildListeners_ or UpdateChildListeners_EditCommand is called.
                /// </summary>
                public IntuneAppPage_obj56_BindingsTracking(IntuneAppPage_obj56_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<IntuneAppPage_obj56_Bindings>(obj);
                }
                
                /// <summary>
                /// Returns the live bindings object, or null. The first call that finds the target
                /// collected clears the reference and releases the listeners; later calls skip the
                /// block and return null at once.
                /// </summary>
                public IntuneAppPage_obj56_Bindings TryGetBindingObject()
                {
                    IntuneAppPage_obj56_Bindings bindings = null;
                    if (weakRefToBindingObj != null)
                    {
                        // TryGetTarget leaves bindings null when the target has been collected,
                        // which is the case handled below.
                        weakRefToBindingObj.TryGetTarget(out bindings);
                        if (bindings == null)
                        {
                            // Cleared before ReleaseAllListeners runs, because that call re-enters
                            // this method through UpdateChildListeners_. With the field already
                            // null, the inner call returns immediately instead of starting the
                            // release again.
                            weakRefToBindingObj = null;
                            ReleaseAllListeners();
                        }
                    }
                    return bindings;
                }
                
                /// <summary>
                /// Detaches from both sources by passing null to each update method.
                /// </summary>
                public void ReleaseAllListeners()
                {
                    // This path goes through TryGetBindingObject to reach dataRoot. It therefore
                    // unsubscribes from the rule only while the bindings object is still alive.
                    UpdateChildListeners_(null);
                    // This path works from cache_EditCommand alone, so the command handler is
                    // removed even after the bindings object is gone.
                    UpdateChildListeners_EditCommand(null);
                }
                
                /// <summary>
                /// Routes a change on the rule to the matching Update_ method. It always passes
                /// DATA_CHANGED, so the phase test in each update passes.
                /// </summary>
                public void PropertyChanged_(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    // If the bindings object has been collected, this call also releases every
                    // listener, and the event is dropped.
                    IntuneAppPage_obj56_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        string eventPropertyName = e.PropertyName;
                        // A sender that is not a ScriptDetectionRule yields null, and every branch
                        // below then does nothing.
                        global::SelraTix.Toolbox.UI.Detection.ScriptDetectionRule data = sender as global::SelraTix.Toolbox.UI.Detection.ScriptDetectionRule;
                        // A null or empty property name means that all properties may have
                        // changed, so all four targets are refreshed.
                        if (string.IsNullOrEmpty(eventPropertyName))
                        {
                            if (data != null)
                            {
                                // The four updates run in a fixed order, and each applies its own
                                // phase test independently.
                                bindings.Update_Description(data.Description, DATA_CHANGED);
                                bindings.Update_DisplayValue(data.DisplayValue, DATA_CHANGED);
                                bindings.Update_DetectionScript(data.DetectionScript, DATA_CHANGED);
                                bindings.Update_EditCommand(data.EditCommand, DATA_CHANGED);
                            }
                        }
                        else
                        {
                            // Names are matched exactly and case-sensitively. A property with no
                            // case label here, including one renamed on the rule without its label
                            // changing, is ignored without error.
                            switch (eventPropertyName)
                            {
                                case "Description":
                                    if (data != null)
                                    {
                                        bindings.Update_Description(data.Description, DATA_CHANGED);
                                    }
                                    break;
                                case "DisplayValue":
                                    if (data != null)
                                    {
                                        bindings.Update_DisplayValue(data.DisplayValue, DATA_CHANGED);
                                    }
                                    break;
                                // A DetectionScript change updates both the card's visibility and
                                // the read-only text box through one call.
                                case "DetectionScript":
                                    if (data != null)
                                    {
                                        bindings.Update_DetectionScript(data.DetectionScript, DATA_CHANGED);
                                    }
                                    break;
                                // A new command points the menu item at it and moves the command
                                // subscription over to it.
                                case "EditCommand":
                                    if (data != null)
                                    {
                                        bindings.Update_EditCommand(data.EditCommand, DATA_CHANGED);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                
                /// <summary>
                /// Attaches the tracking object to a rule. The rule already in dataRoot is
                /// unsubscribed first, so passing the same rule again leaves exactly one handler
                /// attached rather than two.
                /// </summary>
                public void UpdateChildListeners_(global::SelraTix.Toolbox.UI.Detection.ScriptDetectionRule obj)
                {
                    IntuneAppPage_obj56_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        // The explicit cast below throws InvalidCastException for a source that
                        // does not implement INotifyPropertyChanged.
                        if (bindings.dataRoot != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)bindings.dataRoot).PropertyChanged -= PropertyChanged_;
                        }
                        // With obj null, the old handler is detached but dataRoot keeps its
                        // previous value; only a non-null rule replaces it.
                        if (obj != null)
                        {
                            bindings.dataRoot = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_;
                        }
                    }
                }
                
                /// <summary>
                /// Handles changes on the EditCommand object. No property name has a case, so
                /// nothing is updated after the bindings object is resolved. Its only lasting
                /// effect is releasing listeners once the bindings object has been collected.
                /// </summary>
                public void PropertyChanged_EditCommand(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    // Resolving the bindings object here gives a command event the same chance as
                    // a rule event to detect collection and release listeners.
                    IntuneAppPage_obj56_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        string eventPropertyName = e.PropertyName;
                        global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand data = sender as global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand;
                        if (string.IsNullOrEmpty(eventPropertyName))
                        {
                        }
                        else
                        {
                            switch (eventPropertyName)
                            {
                                default:
                                    break;
                            }
                        }
                    }
                }
                
                /// <summary>
                /// Swaps the command subscription only when a different command arrives. Passing
                /// the same command twice keeps its one handler. A new command detaches the old
                /// handler and attaches to the new one, and null detaches and leaves the cache
                /// empty.
                /// </summary>
                public void UpdateChildListeners_EditCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj)
                {
                    // Reference comparison, so two distinct command objects are treated as
                    // different even if they behave alike.
                    if (obj != cache_EditCommand)
                    {
                        if (cache_EditCommand != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)cache_EditCommand).PropertyChanged -= PropertyChanged_EditCommand;
                            // Cleared at once so that a null obj leaves no stale command in the
                            // cache.
                            cache_EditCommand = null;
                        }
                        if (obj != null)
                        {
                            // The cache is set before subscribing, so the next call compares
                            // against this command.
                            cache_EditCommand = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_EditCommand;
                        }
                    }
                }
                
                /// <summary>
                /// Registers a callback on the card's Visibility dependency property. The lambda
                /// captures the tracking object, not the bindings object, so the card holds only a
                /// weak path to the bindings.
                /// </summary>
                public void RegisterVisibilityListener(global::CommunityToolkit.WinUI.Controls.SettingsCard sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.UIElement.VisibilityProperty, (sender, prop) =>
                    {
                        // The bindings object is resolved again on each callback; once it is
                        // collected, the callback releases listeners and stops there.
                        IntuneAppPage_obj56_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            // The two-way write has its own initialized and dataRoot guards, so
                            // callbacks raised during loading write nothing.
                            bindings.UpdateTwoWay_58_Visibility();
                        }
                    });
                }
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2605")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        private partial class IntuneAppPage_obj1_Bindings :  global::Microsoft.UI.Xaml.Markup.IComponentConnector, IIntuneAppPage_Bindings
        {
            /// <summary>
            /// The page itself is the source for the page-level bindings, whereas the template
            /// bindings use a rule as their source.
            /// </summary>
            private IntuneAppPage dataRoot;
            /// <summary>
            /// Starts false. Two-way writes guarded by this flag stay off until it is set.
            /// </summary>
            private bool initialized = false;
            /// <summary>
            /// Bit 31 is the sign bit, so the value is -2147483648. Only its bit pattern matters in
            /// the phase masks.
            /// </summary>
            private const int NOT_PHASED = (1 << 31);
            /// <summary>
            /// Bit 30, 1073741824, is the flag the property-change handlers pass so that updates
            /// run regardless of the current phase.
            /// </summary>
            private const int DATA_CHANGED = (1 << 30);
            private global::Microsoft.UI.Xaml.ResourceDictionary localResources = null;
            /// <summary>
            /// Held weakly so that this bindings object does not keep the element used for
            /// converter lookup alive.
            /// </summary>
            private global::System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement> converterLookupRoot = null;
            
            /// <summary>
            /// Each element field below starts null and is filled only when Connect receives that
            /// element's connection id.
            /// </summary>
            private global::Microsoft.UI.Xaml.Controls.InfoBar ErrorInfoBar;
            private global::Microsoft.UI.Xaml.Controls.InfoBar WarningInfoBar;
            private global::Microsoft.UI.Xaml.Controls.Grid ContentGrid;
            private global::Microsoft.UI.Xaml.Controls.Button BackButton;
            private global::Microsoft.UI.Xaml.Controls.Button SaveButton;
            private global::Microsoft.UI.Xaml.Controls.Expander DescriptionExpander;
            private global::Microsoft.UI.Xaml.Controls.Expander DetectionExpander;
            private global::Microsoft.UI.Xaml.Controls.Expander RequirementsExpander;
            private global::Microsoft.UI.Xaml.Controls.Expander ReturnCodesExpander;
            private global::Microsoft.UI.Xaml.Controls.Expander AssignmentsExpander;
            private global::Microsoft.UI.Xaml.Controls.Border DetailsBorder;
            private global::Microsoft.UI.Xaml.Controls.ContentControl NameContent;
            private global::Microsoft.UI.Xaml.Controls.ContentControl VersionContent;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl NameField;
            private global::Microsoft.UI.Xaml.Controls.Button BrowseButton;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl VersionDisplay;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl PublisherField;
            private global::Microsoft.UI.Xaml.Controls.Button ClearPublisherButton;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl PublisherDisplay;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl InstallerField;
            private global::Microsoft.UI.Xaml.Controls.Button ClearInstallerButton;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl InstallerDisplay;
            private global::Microsoft.UI.Xaml.Controls.Border PrivacyBorder;
            private global::Microsoft.UI.Xaml.Controls.ContentControl PrivacyContent;
            private global::Microsoft.UI.Xaml.Controls.ContentControl PrivacyTextContent;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl PrivacyField;
            private global::Microsoft.UI.Xaml.Controls.Button ClearPrivacyButton;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl PrivacyDisplay;
            private global::Microsoft.UI.Xaml.Controls.Border ScopeBorder;
            private global::Microsoft.UI.Xaml.Controls.ContentControl ScopeContent;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem EditMenuItem;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem RemoveMenuItem;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem MoveUpMenuItem;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem MoveDownMenuItem;
            private global::Microsoft.UI.Xaml.Controls.ContentControl ToolbarContent;
            private global::CommunityToolkit.WinUI.Controls.SettingsCard AppGroupCard;
            private global::Microsoft.UI.Xaml.Controls.ItemsControl GroupItemsControl;
            private global::Microsoft.UI.Xaml.Controls.Border FooterBorder;
            private global::Microsoft.UI.Xaml.Controls.ContentControl FooterContent;
            private global::Microsoft.UI.Xaml.Controls.ContentControl FooterSubContent;
            private global::Microsoft.UI.Xaml.Controls.Button FooterButton;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl TenantIdField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl ClientIdField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl SecretField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl AuthorityField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl ScopeField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl RedirectField;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl TenantIdDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl ClientIdDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl SecretDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl AuthorityDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl ScopeDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl RedirectDisplay;
            private global::Microsoft.UI.Xaml.Controls.Button TestButton;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl ServerField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl PortField;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl ServerDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl PortDisplay;
            private global::Microsoft.UI.Xaml.Controls.Border StatusBorder;
            private global::Microsoft.UI.Xaml.Controls.ContentControl StatusContent;
            private global::Microsoft.UI.Xaml.Controls.ContentControl StatusSubContent;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl UserField;
            private global::Microsoft.UI.Xaml.Controls.Button LoginButton;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl PasswordField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl DomainField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl ProxyField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl ProxyPortField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl TimeoutField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl RetryField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl LogField;
            private global::SelraTix.WinUI.Commons.Controls.ValidatedControl FilterField;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl UserDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl PasswordDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl DomainDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl ProxyDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl ProxyPortDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl TimeoutDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl RetryDisplay;
            private global::SelraTix.WinUI.Commons.Controls.DataDisplayControl LogDisplay;
            private global::Microsoft.UI.Xaml.Controls.Button HelpButton;
            private global::Microsoft.UI.Xaml.Controls.FontIcon HelpIcon;
            private global::Microsoft.UI.Xaml.Controls.TextBlock HelpTextBlock;
            private global::Microsoft.UI.Xaml.Controls.Image HelpImage;
            private global::SelraTix.WinUI.Commons.Controls.Hyperlink HelpLink;
            private global::Microsoft.UI.Xaml.Documents.Run HelpRunOne;
            private global::Microsoft.UI.Xaml.Documents.Run HelpRunTwo;
            private global::Microsoft.UI.Xaml.Controls.ProgressBar LoadingProgressBar;
            private global::Microsoft.UI.Xaml.Controls.ContentControl LoadingContent;
            private global::Microsoft.UI.Xaml.Controls.Button RefreshButton;
            private global::Microsoft.UI.Xaml.Controls.HyperlinkButton DocsLinkButton;
            /// <summary>
            /// Created in the constructor, so it exists before Connect registers any two-way
            /// listener on it.
            /// </summary>
            private IntuneAppPage_obj1_BindingsTracking bindingsTracking;
            
            public IntuneAppPage_obj1_Bindings()
            {
                // Passes this bindings object so that listeners registered through the tracking
                // object can call back into it.
                bindingsTracking = new IntuneAppPage_obj1_BindingsTracking(this);
            }
            
            /// <summary>
            /// Connect()
            /// </summary>
            public void Connect(int connectionId, object target)
            {
                // Each connection id names one element. The switch picks the field that stores it,
                // and target.As<T>() converts the incoming object to that field's type. Ids with
                // no case here, such as 1 to 5, reach default.
                switch(connectionId)
                {
                // Ids 6 to 10 store the two info bars, the content grid and the back and save
                // buttons, and register nothing.
                case 6:
                    {
                        this.ErrorInfoBar = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    }
                    break;
                case 7:
                    {
                        this.WarningInfoBar = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    }
                    break;
                case 8:
                    {
                        this.ContentGrid = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    }
                    break;
                case 9:
                    {
                        this.BackButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    }
                    break;
                case 10:
                    {
                        this.SaveButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    }
                    break;
                case 11:
                    {
                        // Each expander, ids 11 to 15, also gets a two-way listener so that a
                        // change made on the expander can flow back through bindingsTracking. The
                        // field is assigned first because the listener is registered with the
                        // field's new value.
                        this.DescriptionExpander = target.As<global::Microsoft.UI.Xaml.Controls.Expander>();
                        bindingsTracking.RegisterTwoWayListener_11(this.DescriptionExpander);
                    }
                    break;
                case 12:
                    {
                        this.DetectionExpander = target.As<global::Microsoft.UI.Xaml.Controls.Expander>();
                        bindingsTracking.RegisterTwoWayListener_12(this.DetectionExpander);
                    }
                    break;
                case 13:
                    {
                        this.RequirementsExpander = target.As<global::Microsoft.UI.Xaml.Controls.Expander>();
                        bindingsTracking.RegisterTwoWayListener_13(this.RequirementsExpander);
                    }
                    break;
                case 14:
                    {
                        this.ReturnCodesExpander = target.As<global::Microsoft.UI.Xaml.Controls.Expander>();
                        bindingsTracking.RegisterTwoWayListener_14(this.ReturnCodesExpander);
                    }
                    break;
                case 15:
                    {
                        this.AssignmentsExpander = target.As<global::Microsoft.UI.Xaml.Controls.Expander>();
                        bindingsTracking.RegisterTwoWayListener_15(this.AssignmentsExpander);
                    }
                    break;
                // From id 16 on, cases only store references; no case after 15 registers a
                // listener.
                case 16:
                    {
                        this.DetailsBorder = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                    }
                    break;
                case 17:
                    {
                        this.NameContent = target.As<global::Microsoft.UI.Xaml.Controls.ContentControl>();
                    }
                    break;
                case 18:
                    {
                        this.VersionContent = target.As<global::Microsoft.UI.Xaml.Controls.ContentControl>();
                    }
                    break;
                // Ids 19 to 27 follow a three-step pattern: an input field, a button, then a
                // display. Examples are NameField, BrowseButton and VersionDisplay, and
                // PublisherField, ClearPublisherButton and PublisherDisplay.
                case 19:
                    {
                        this.NameField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 20:
                    {
                        this.BrowseButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    }
                    break;
                case 21:
                    {
                        this.VersionDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 22:
                    {
                        this.PublisherField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 23:
                    {
                        this.ClearPublisherButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    }
                    break;
                case 24:
                    {
                        this.PublisherDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 25:
                    {
                        this.InstallerField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 26:
                    {
                        this.ClearInstallerButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    }
                    break;
                case 27:
                    {
                        this.InstallerDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                // Ids 28 to 33 store a border, two content controls, an input field, its clear
                // button and its display.
                case 28:
                    {
                        this.PrivacyBorder = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                    }
                    break;
                case 29:
                    {
                        this.PrivacyContent = target.As<global::Microsoft.UI.Xaml.Controls.ContentControl>();
                    }
                    break;
                case 30:
                    {
                        this.PrivacyTextContent = target.As<global::Microsoft.UI.Xaml.Controls.ContentControl>();
                    }
                    break;
                case 31:
                    {
                        this.PrivacyField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 32:
                    {
                        this.ClearPrivacyButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    }
                    break;
                case 33:
                    {
                        this.PrivacyDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                // Ids 34 and 35 store a border and its content control.
                case 34:
                    {
                        this.ScopeBorder = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                    }
                    break;
                case 35:
                    {
                        this.ScopeContent = target.As<global::Microsoft.UI.Xaml.Controls.ContentControl>();
                    }
                    break;
                // Ids 36 to 39 store four MenuFlyoutItem elements in the page's own fields,
                // separate from the template's editMenuItem.
                case 36:
                    {
                        this.EditMenuItem = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    }
                    break;
                case 37:
                    {
                        this.RemoveMenuItem = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    }
                    break;
                case 38:
                    {
                        this.MoveUpMenuItem = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    }
                    break;
                case 39:
                    {
                        this.MoveDownMenuItem = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    }
                    break;
                case 40:
                    {
                        this.ToolbarContent = target.As<global::Microsoft.UI.Xaml.Controls.ContentControl>();
                    }
                    break;
                // Ids 41 and 42 store a SettingsCard and an ItemsControl. Ids 43 to 60 have no
                // case here and fall through to default.
                case 41:
                    {
                        this.AppGroupCard = target.As<global::CommunityToolkit.WinUI.Controls.SettingsCard>();
                    }
                    break;
                case 42:
                    {
                        this.GroupItemsControl = target.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>();
                    }
                    break;
                // Ids 61 to 64 store a footer border, two content controls and a button.
                case 61:
                    {
                        this.FooterBorder = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                    }
                    break;
                case 62:
                    {
                        this.FooterContent = target.As<global::Microsoft.UI.Xaml.Controls.ContentControl>();
                    }
                    break;
                case 63:
                    {
                        this.FooterSubContent = target.As<global::Microsoft.UI.Xaml.Controls.ContentControl>();
                    }
                    break;
                case 64:
                    {
                        this.FooterButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    }
                    break;
                // Ids 65 to 70 are six ValidatedControl inputs, and ids 71 to 76 are the six
                // matching DataDisplayControl fields in the same order. The runs pair up at an
                // offset of six, for example 65 with 71 and 70 with 76.
                case 65:
                    {
                        this.TenantIdField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 66:
                    {
                        this.ClientIdField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 67:
                    {
                        this.SecretField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 68:
                    {
                        this.AuthorityField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 69:
                    {
                        this.ScopeField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 70:
                    {
                        this.RedirectField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 71:
                    {
                        this.TenantIdDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 72:
                    {
                        this.ClientIdDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 73:
                    {
                        this.SecretDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 74:
                    {
                        this.AuthorityDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 75:
                    {
                        this.ScopeDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 76:
                    {
                        this.RedirectDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                // Id 77 is a single button stored between the two runs of fields.
                case 77:
                    {
                        this.TestButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    }
                    break;
                // Ids 78 and 79 are inputs, and ids 80 and 81 are their displays, pairing at an
                // offset of two.
                case 78:
                    {
                        this.ServerField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 79:
                    {
                        this.PortField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 80:
                    {
                        this.ServerDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 81:
                    {
                        this.PortDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                // Ids 82 to 84 store a border and two content controls.
                case 82:
                    {
                        this.StatusBorder = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                    }
                    break;
                case 83:
                    {
                        this.StatusContent = target.As<global::Microsoft.UI.Xaml.Controls.ContentControl>();
                    }
                    break;
                case 84:
                    {
                        this.StatusSubContent = target.As<global::Microsoft.UI.Xaml.Controls.ContentControl>();
                    }
                    break;
                // Ids 85 to 94 are inputs, with the login button at 86 breaking the run.
                // FilterField at 94 has no matching display among ids 95 to 102.
                case 85:
                    {
                        this.UserField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 86:
                    {
                        this.LoginButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    }
                    break;
                case 87:
                    {
                        this.PasswordField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 88:
                    {
                        this.DomainField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 89:
                    {
                        this.ProxyField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 90:
                    {
                        this.ProxyPortField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 91:
                    {
                        this.TimeoutField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 92:
                    {
                        this.RetryField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 93:
                    {
                        this.LogField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                case 94:
                    {
                        this.FilterField = target.As<global::SelraTix.WinUI.Commons.Controls.ValidatedControl>();
                    }
                    break;
                // Ids 95 to 102 are displays in the same order as the inputs from 85, skipping the
                // button.
                case 95:
                    {
                        this.UserDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 96:
                    {
                        this.PasswordDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 97:
                    {
                        this.DomainDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 98:
                    {
                        this.ProxyDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 99:
                    {
                        this.ProxyPortDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 100:
                    {
                        this.TimeoutDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 101:
                    {
                        this.RetryDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                case 102:
                    {
                        this.LogDisplay = target.As<global::SelraTix.WinUI.Commons.Controls.DataDisplayControl>();
                    }
                    break;
                // Ids 103 to 109 store the help elements. Ids 108 and 109 are Run inlines, which
                // are text inside a text block rather than controls.
                case 103:
                    {
                        this.HelpButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    }
                    break;
                case 104:
                    {
                        this.HelpIcon = target.As<global::Microsoft.UI.Xaml.Controls.FontIcon>();
                    }
                    break;
                case 105:
                    {
                        this.HelpTextBlock = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    }
                    break;
                case 106:
                    {
                        this.HelpImage = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    }
                    break;
                case 107:
                    {
                        this.HelpLink = target.As<global::SelraTix.WinUI.Commons.Controls.Hyperlink>();
                    }
                    break;
                case 108:
                    {
                        this.HelpRunOne = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    }
                    break;
                case 109:
                    {
                        this.HelpRunTwo = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    }
                    break;
                // Ids 110 to 112 store a progress bar, a content control and a refresh button.
                case 110:
                    {
                        this.LoadingProgressBar = target.As<global::Microsoft.UI.Xaml.Controls.ProgressBar>();
                    }
                    break;
                case 111:
                    {
                        this.LoadingContent = target.As<global::Microsoft.UI.Xaml.Controls.ContentControl>();
                    }
                    break;
                case 112:
                    {
                        this.RefreshButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    }
                    break;
                // Id 118 is the last id handled; ids 113 to 117 have no case.
                case 118:
                    {
                        this.DocsLinkButton = target.As<global::Microsoft.UI.Xaml.Controls.HyperlinkButton>();
                    }
                    break;
                // Unknown ids are ignored without error, so an element whose id has no case keeps
                // a null field instead of failing when the page loads.
                default:
                    break;
                }
            }
        }
    }
}

#pragma warning restore 1591
