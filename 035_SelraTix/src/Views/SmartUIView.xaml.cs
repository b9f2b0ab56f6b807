/*
 * Code-behind for the advanced editor. It has a left menu of radio buttons and a scroll viewer
 * with one UserControl section per editor. Choosing a menu entry scrolls its section near the top
 * of the pane, focuses the section and fades a coloured border on it with a WinForms timer.
 * Clicking or focusing inside a section works the other way: it checks the matching menu entry and
 * scrolls the menu to it. The view registers itself with DependencyManager and gets its
 * SmartUIViewModel from there. When a database is opened, it resets the menu and both scroll
 * positions on the UI thread.
 */
using MahApps.Metro.IconPacks;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Events;
using SelraTix.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WF = System.Windows.Forms;
using static SelraTix.Commons.BaseClasses.BindableBase;
using SelraTix.Presentation;
using MahApps.Metro.IconPacks.Converter;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for SMARTUIView.xaml
    /// </summary>
    public partial class SmartUIView : UserControl
    {
        public SmartUIView()
        {            
            InitializeComponent();
            // Registers this instance with DependencyManager before the view model is looked up.
            // This is the only place the view hands itself out, and OnDatabaseOpened is an
            // instance method.
            DependencyManager.Register(this);

            DataContext = DependencyManager.Find<SmartUIViewModel>();            
        }        

        /// <summary>
        /// used to select the File editor
        /// </summary>
        public void SelectFileEditor()
        {
            FileTreeViewMenu.IsChecked = true;
            // This overload takes no event args, so it scrolls and highlights even when the
            // pointer is not over a menu entry. Checking the menu entry first keeps the menu and
            // the pane in step.
            SelectSection(FileTreeViewGB, SmartUIScrollViewer);
        }


        /// <summary>
        /// Priority is int.MinValue, the lowest int. How that orders this listener among others is
        /// decided by the event dispatcher.
        /// </summary>
        [EventListener(Event = typeof(DatabaseOpenedEvent), Priority = int.MinValue)]
        private void OnDatabaseOpened(DatabaseOpenedEvent appEvent)
        {            
            appEvent.ProgressCallback?.SetMessage("Loading Advanced Editor");
            // The layout changes run through RunOnUIThread at Normal priority. Width NaN gives the
            // menu auto width (expanded), General Info is checked, and both the menu and the pane
            // scroll back to the top.
            new Action(() =>
            {
                SplitViewMenu.Width = double.NaN;
                GeneralInfoMenu.IsChecked = true;
                SmartUIMenuScrollViewer.ScrollToTop();
                SmartUIScrollViewer.ScrollToTop();
            }).RunOnUIThread(DispatcherPriority.Normal);
            appEvent.ProgressCallback?.AddProcessed();            
        }

        /// <summary>
        /// Casts DataContext, so this throws InvalidCastException if another object type was
        /// assigned, and returns null if the context is null.
        /// </summary>
        public SmartUIViewModel ViewModel => (SmartUIViewModel) DataContext;

        private void ExpandCollapseMenu(object sender, RoutedEventArgs e)
        {
            // Width NaN means auto size, which is the expanded state. double.NaN.Equals is used
            // because NaN == NaN is false, so an == test would never detect the expanded menu.
            if (double.NaN.Equals(this.SplitViewMenu.Width))
            {
                // Collapsing to a fixed 60-pixel strip also hides the badges through the view
                // model. The else branch restores auto width and badges.
                this.SplitViewMenu.Width = 60;

                DependencyManager.Find<SmartUIViewModel>().BadgeVisibility = false;
            }
            else
            {
                this.SplitViewMenu.Width = double.NaN;

                DependencyManager.Find<SmartUIViewModel>().BadgeVisibility = true;
            }
        }

        

        private void SelectGeneralInfo(object sender, RoutedEventArgs e)
        {
            // Each Select* handler passes its event args so the mouse-over check in SelectSection
            // applies, and pairs one menu entry with its section. Every handler scrolls
            // SmartUIScrollViewer.
            SelectSection(e, GeneralInfoGB, SmartUIScrollViewer);
        }

        private void SelectSummaryInfo(object sender, RoutedEventArgs e)
        {
            SelectSection(e, SummInfoGB, SmartUIScrollViewer);
        }

        private void SelectFiles(object sender, RoutedEventArgs e)
        {
            SelectSection(e, FileTreeViewGB, SmartUIScrollViewer);
        }

        private void SelectServices(object sender, RoutedEventArgs e)
        {
            SelectSection(e, ServicesGB, SmartUIScrollViewer);
        }

        private void SelectServiceControl(object sender, RoutedEventArgs e)
        {
            SelectSection(e, ServiceControlGB, SmartUIScrollViewer);
        }

        private void SelectRegistries(object sender, RoutedEventArgs e)
        {
            SelectSection(e, RegistryTreeViewGB, SmartUIScrollViewer);
        }

        private void SelectShortcuts(object sender, RoutedEventArgs e)
        {
            SelectSection(e, ShortcutsGB, SmartUIScrollViewer);
        }

        private void SelectInstallExecuteSequence(object sender, RoutedEventArgs e)
        {
            SelectSection(e, InstallExecuteSequenceGB, SmartUIScrollViewer);
        }

        private void SelectEnvironment(object sender, RoutedEventArgs e)
        {
            SelectSection(e, EnvironmentGB, SmartUIScrollViewer);
        }

        private void SelectCustomActions(object sender, RoutedEventArgs e)
        {
            SelectSection(e, CustomActionsGB, SmartUIScrollViewer);
        }

        private void SelectSystemSearch(object sender, RoutedEventArgs e)
        {
            SelectSection(e, ApplicationSearchGB, SmartUIScrollViewer);
        }

        private void SelectMergeModules(object sender, RoutedEventArgs e)
        {
            SelectSection(e, MergeModuleGB, SmartUIScrollViewer);
        }

        private void SelectAddRemove(object sender, RoutedEventArgs e)
        {
            SelectSection(e, AddRemoveGB, SmartUIScrollViewer);
        }

        private void SelectTemplate(object sender, RoutedEventArgs e)
        {
            SelectSection(e, TemplateGB, SmartUIScrollViewer);
        }

        private void SelectUpgrade(object sender, RoutedEventArgs e)
        {
            SelectSection(e, UpgradeGB, SmartUIScrollViewer);
        }

        private void SelectFileExtensions(object sender, RoutedEventArgs e)
        {
            SelectSection(e, FileExtensionsGB, SmartUIScrollViewer);
        }

        private void SelectINIfiles(object sender, RoutedEventArgs e)
        {
            SelectSection(e, IniFilesGB, SmartUIScrollViewer);
        }

        private void SelectFeatures(object sender, RoutedEventArgs e)
        {
            SelectSection(e, FeatureOverviewGroupBox, SmartUIScrollViewer);
        }

        private void SelectOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse down and got focus inside a section both sync the left menu to that section.
            SetMenuHighlight(sender);
        }

        private void SelectOnGotFocus(object sender, RoutedEventArgs e)
        {
            SetMenuHighlight(sender);
        }

        private void SelectODBCDataSource(object sender, RoutedEventArgs e)
        {
            SelectSection(e, ODBCSourceGB, SmartUIScrollViewer);
        }

        private void SelectODBCDriver(object sender, RoutedEventArgs e)
        {
            SelectSection(e, ODBCDriverGB, SmartUIScrollViewer);
        }

        private void SelectProperty(object sender, RoutedEventArgs e)
        {
            SelectSection(e, PropertyGroupBox, SmartUIScrollViewer);
        }

        private void ScrollMenu(RadioButton radioButton)
        {
            // The menu scroll viewer's content must be a StackPanel, or this cast throws.
            StackPanel startPanel = (StackPanel)SmartUIMenuScrollViewer.Content;
            // The button's top-left corner, translated into panel coordinates, gives its distance
            // from the top of the scrollable content.
            Point point = radioButton.TranslatePoint(new Point(), startPanel);
            // Subtracting 5 leaves a 5-pixel gap above the button. For example, a button at Y =
            // 300 gives offset 295.
            SmartUIMenuScrollViewer.ScrollToVerticalOffset(point.Y - 5); 
        }


        private void SetMenuHighlight(object sender)
        {
            // Compares the sender's Name with each section's Name in turn. The first match checks
            // its menu entry and scrolls the menu to it; a sender that matches none leaves the
            // menu unchanged. The sender must be a FrameworkElement, or the cast throws.
            if (((FrameworkElement)sender).Name == GeneralInfoGB.Name)
            {

                GeneralInfoMenu.IsChecked = true;
                ScrollMenu(GeneralInfoMenu);
            }
            else if (((FrameworkElement)sender).Name == AddRemoveGB.Name)
            {
                AddRemoveMenu.IsChecked = true;
                ScrollMenu(AddRemoveMenu);
            }
            else if (((FrameworkElement)sender).Name == SummInfoGB.Name)
            {
                SummInfoMenu.IsChecked = true;
                ScrollMenu(SummInfoMenu);
            }
            else if (((FrameworkElement)sender).Name == ShortcutsGB.Name)
            {
                ShortcutsMenu.IsChecked = true;
                ScrollMenu(ShortcutsMenu);
            }
            else if (((FrameworkElement)sender).Name == ApplicationSearchGB.Name)
            {
                ApplicationSearchMenu.IsChecked = true;
                ScrollMenu(ApplicationSearchMenu);
            }
            else if(((FrameworkElement)sender).Name == EnvironmentGB.Name && ((FrameworkElement)sender).IsMouseOver)
            {
                EnvironmentMenu.IsChecked = true;
                ScrollMenu(EnvironmentMenu);
            }
            else if (((FrameworkElement)sender).Name == UpgradeGB.Name)
            {
                UpgradeMenu.IsChecked = true;
                ScrollMenu(UpgradeMenu);
            }
            else if (((FrameworkElement)sender).Name == MergeModuleGB.Name)
            {
                MergeModuleMenu.IsChecked = true;
                ScrollMenu(MergeModuleMenu);
            }
            else if (((FrameworkElement)sender).Name == CustomActionsGB.Name)
            {
                CustomActionsMenu.IsChecked = true;
                ScrollMenu(CustomActionsMenu);
            }
            else if (((FrameworkElement)sender).Name == InstallExecuteSequenceGB.Name)
            {
                InstallExecuteSequenceMenu.IsChecked = true;
                ScrollMenu(InstallExecuteSequenceMenu);
            }
            else if (((FrameworkElement)sender).Name == ServicesGB.Name)
            {
                ServicesMenu.IsChecked = true;
                ScrollMenu(ServicesMenu);
            }
            else if (((FrameworkElement)sender).Name == ServiceControlGB.Name)
            {
                ServiceControlMenu.IsChecked = true;
                ScrollMenu(ServiceControlMenu);
            }
            else if (((FrameworkElement)sender).Name == TemplateGB.Name)
            {
                TemplateMenu.IsChecked = true;
                ScrollMenu(TemplateMenu);
            }
            else if (((FrameworkElement)sender).Name == FileTreeViewGB.Name)
            {
                FileTreeViewMenu.IsChecked = true;
                ScrollMenu(FileTreeViewMenu);
            }
            else if (((FrameworkElement)sender).Name == RegistryTreeViewGB.Name)
            {
                RegistryTreeViewMenu.IsChecked = true;
                ScrollMenu(RegistryTreeViewMenu);
            }
            else if (((FrameworkElement)sender).Name == FileExtensionsGB.Name)
            {
                FileExtensionsMenu.IsChecked = true;
                ScrollMenu(FileExtensionsMenu);
            }
            else if (((FrameworkElement)sender).Name == IniFilesGB.Name)
            {
                INIFilesMenu.IsChecked = true;
                ScrollMenu(INIFilesMenu);
            }
            else if (((FrameworkElement)sender).Name == ODBCSourceGB.Name)
            {
                ODBCSourceMenu.IsChecked = true;
                ScrollMenu(ODBCSourceMenu);
            }
            else if (((FrameworkElement)sender).Name == ODBCDriverGB.Name)
            {
                ODBCDriverMenu.IsChecked = true;
                ScrollMenu(ODBCDriverMenu);
            }
            else if (((FrameworkElement)sender).Name == FeatureOverviewGroupBox.Name)
            {
                FeaturesOverviewViewMenu.IsChecked = true;
                ScrollMenu(FeaturesOverviewViewMenu);
            }
            else if (((FrameworkElement)sender).Name == PropertyGroupBox.Name)
            {
                PropertyMenu.IsChecked = true;
                ScrollMenu(PropertyMenu);
            }
        }

        

        private void SelectSection(RoutedEventArgs e, UserControl userControl, ScrollViewer scrollViewer)
        {
            // Acts only when the event source is under the mouse. A handler fired while the
            // pointer is elsewhere, for example by setting IsChecked from code, leaves the pane
            // where it is.
            if (((UIElement)e.Source).IsMouseOver)
            {
                SelectSection(userControl, scrollViewer);
            }
        }

        private void SelectSection(UserControl userControl, ScrollViewer scrollViewer)
        {
            // A new WinForms timer is created for every selection. It ticks every 25 ms to drive
            // the border fade.
            WF.Timer timer = new WF.Timer {Interval = 25};

            // Positions are measured against SmartUIScrollViewer's content, which must be a Grid
            // or the cast throws. Every caller also passes SmartUIScrollViewer as scrollViewer.
            Grid startPanel = (Grid)SmartUIScrollViewer.Content;
            Point point = userControl.TranslatePoint(new Point(), startPanel);
            // Uses the same 5-pixel margin as ScrollMenu, so the top of the section lands 5 pixels
            // below the top of the pane.
            scrollViewer.ScrollToVerticalOffset(point.Y - 5);
            // Moves keyboard focus into the section that was just scrolled to.
            userControl.Focus();

            //highlight the group box
            userControl.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 65, 177, 225));
            // Each selection creates a new, fully opaque brush (alpha 255) that starts at opacity
            // 1. Timer_Tick then lowers the opacity of the control's current brush.
            userControl.BorderBrush.Opacity = 1;

            // The lambda captures the control and the timer, so each tick fades this section and
            // can stop its own timer.
            timer.Tick += (o, a) => Timer_Tick(o, userControl, timer);
            timer.Start();
        }

        private void Timer_Tick(object sender, UserControl userControl, WF.Timer timer)
        {
            // Each tick subtracts 0.025, so going from 1 to zero takes about 40 ticks, roughly one
            // second at 25 ms. Floating-point rounding may leave the value just above or below
            // zero. The timer stops on the first tick that finds the value at or below zero, and
            // the border stays transparent after that.
            if (userControl.BorderBrush.Opacity <= 1 && userControl.BorderBrush.Opacity > 0)
            {
                userControl.BorderBrush.Opacity = userControl.BorderBrush.Opacity - 0.025;
            }
            else if (userControl.BorderBrush.Opacity <= 0)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// With the left Ctrl key held down, the mouse wheel is passed on to the editors' scroll viewer
        /// instead of being handled by the editors themselves
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SmartUI_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only the left Ctrl key is checked. With right Ctrl, the inner controls still receive
            // the wheel.
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                // Marking the preview event handled keeps the inner editors from getting the
                // wheel. A new bubbling MouseWheel event is then raised directly on
                // SmartUIScrollViewer, with the same device, timestamp and delta, so the whole
                // pane scrolls.
                e.Handled = true;

                MouseWheelEventArgs mousewheelevt = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                mousewheelevt.RoutedEvent = MouseWheelEvent;
                SmartUIScrollViewer.RaiseEvent(mousewheelevt);
            }
        }
    }
}
