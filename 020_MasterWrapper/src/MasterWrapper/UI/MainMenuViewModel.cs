/*
 * Coordinates the main window's editors. Opening, saving and closing a project fan out to every
 * other registered IAppDeployToolkitEditableViewModel, and tab switches move data between the form
 * editors and the script editor. Before the script tab shows, the form values are saved into the
 * project and the script file is written, so the editor opens the current content. On leaving that
 * tab, the editor's text is saved and the forms are refreshed. The global property-changed handler
 * is switched off during these transfers and switched back on in finally blocks.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.Licensing;
using MasterWrapper.AppDeployToolkit;
using MasterWrapper.UI.Editor;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace MasterWrapper.UI;

internal class MainMenuViewModel : AbstractAppDeployToolkitEditableViewModel
{

    public MainMenuViewModel()
    {
        OnSelectionChangedCommand = new RelayCommand<SelectionChangedEventArgs>(OnSelectionChanged);
    }

    public ICommand OnSelectionChangedCommand { get; }

    public AppDeployToolkitProject Project { get; private set; }

    public string CurrentTab { get; private set; }

    /// <summary>
    /// The license is read on every get, so the header follows the license state at the time it is
    /// read.
    /// </summary>
    public string ScriptEditorHeader => Ioc.Default.GetService<LicenseManager>().IsProLicense ? "Script Editor" : "Script Editor (Pro version)";

    #region AbstractAppDeployToolkitEditableViewModel Methods

    protected override void DoClose()
    {
        // The other editors are closed first, and then the project reference is dropped.
        Ioc.Default.GetServices<IAppDeployToolkitEditableViewModel>().Except(this).ForEach(vm => vm.Close());
        Project = null;
    }

    protected override void DoOpen(AppDeployToolkitProject project)
    {
        Project = project;
        Ioc.Default.GetServices<IAppDeployToolkitEditableViewModel>().Except(this).ForEach(vm => vm.Open(project));
    }

    protected override void DoSave(AppDeployToolkitProject project)
    {
        DeployApplicationPs1EditorViewModel editor = Ioc.Default.GetService<DeployApplicationPs1EditorViewModel>();
        // With the script tab active, only the editor saves. On any other tab, every other editor
        // except the script editor saves, and then the script file is written from the project.
        if (CurrentTab == "ScriptEditor")
        {
            editor.Save(project);
        }
        else
        {
            Ioc.Default.GetServices<IAppDeployToolkitEditableViewModel>().Except(this).Except(editor).ForEach(vm => vm.Save(project));
            project.DeployApplicationPs1File.Write();
        }
        Project = project;
    }

    /// <summary>
    /// Always editable, so Open and Refresh always forward to DoOpen.
    /// </summary>
    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        return true;
    }

    #endregion AbstractAppDeployToolkitEditableViewModel Methods

    #region Helpers

    private void OnSelectionChanged(SelectionChangedEventArgs arg)
    {
        MainWindowViewModel mainWindowViewModel = Ioc.Default.GetService<MainWindowViewModel>();
        DeployApplicationPs1EditorViewModel editor = Ioc.Default.GetService<DeployApplicationPs1EditorViewModel>();
        if (arg.AddedItems != null && arg.AddedItems.Count > 0 && arg.AddedItems[0] is TabItem item && item.Name == "ScriptEditor")
        {
            try
            {
                mainWindowViewModel.DisableGlobalPropertyChangedEventHandler();
                // The order matters: the forms write into Project, the file is written, and only
                // then does the editor open it.
                Ioc.Default.GetServices<IAppDeployToolkitEditableViewModel>().Except(this).Except(editor).ForEach(vm => vm.Save(Project));
                Project.DeployApplicationPs1File.Write();
                editor.Open(Project);
            }
            finally
            {
                mainWindowViewModel.EnableGlobalPropertyChangedEventHandler();
            }
        }
        else if (arg.RemovedItems != null && arg.RemovedItems.Count > 0 && arg.RemovedItems[0] is TabItem removedItem && removedItem.Name == "ScriptEditor")
        {
            try
            {
                mainWindowViewModel.DisableGlobalPropertyChangedEventHandler();
                editor.Save(Project);
                // ConfigViewModel is left out of this refresh.
                Ioc.Default.GetServices<IAppDeployToolkitEditableViewModel>().Except(this).Except(editor).Where(vm => vm is not General.ConfigViewModel).ForEach(vm => vm.Refresh(Project));
            }
            finally
            {
                mainWindowViewModel.EnableGlobalPropertyChangedEventHandler();
            }
        }
        // CurrentTab is updated after the transfers above, so DoSave uses the latest tab name.
        // Tabs with an empty name leave it unchanged.
        if (arg.AddedItems != null && arg.AddedItems.Count > 0)
        {
            if (arg.AddedItems[0] is TabItem item2 && item2.Name.IsNotEmpty())
            {
                CurrentTab = item2.Name;
            }
        }
    }

    #endregion Helpers
}
