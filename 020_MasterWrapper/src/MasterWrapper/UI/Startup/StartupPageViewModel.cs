using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MasterWrapper.UI.Messages;
using MasterWrapper.UI.Templates;

namespace MasterWrapper.UI.Startup;

/// <summary>
/// The start page: a new project from one of the toolkit templates (PSADT v3/v4 and the user's own),
/// or an existing project folder.
/// </summary>
internal partial class StartupPageViewModel : ObservableRecipient, IProjectActionProcessor
{
    private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;
    private readonly TemplatesViewModel _templatesViewModel;

    [ObservableProperty]
    private TemplateViewModel? _selectedTemplate;

    public StartupPageViewModel(IAppDeployToolkitProjectManager appDeployToolkitProjectManager, TemplatesViewModel templatesViewModel)
    {
        _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
        _templatesViewModel = templatesViewModel;
        _selectedTemplate = templatesViewModel.DefaultTemplate;

        // A template removed from the list, or a new default, changes what the start page offers.
        Messenger.Register<StartupPageViewModel, TemplatesUpdatedMessage>(this, (r, _) =>
        {
            if (r.SelectedTemplate is null || !r.Templates.Contains(r.SelectedTemplate))
            {
                r.SelectedTemplate = r._templatesViewModel.DefaultTemplate;
            }
        });
    }

    public ObservableCollection<TemplateViewModel> Templates => _templatesViewModel.Templates;

    /// <summary>
    /// Back on the start page after a project closed, the default template is proposed again.
    /// </summary>
    public void Process(ProjectActionProcessorArgs args)
    {
        if (args.Action == ProjectAction.Close)
        {
            SelectedTemplate = _templatesViewModel.DefaultTemplate;
        }
    }

    [RelayCommand]
    private async Task New(TemplateViewModel? template)
    {
        template ??= SelectedTemplate ?? _templatesViewModel.DefaultTemplate;
        if (template is not null)
        {
            await _appDeployToolkitProjectManager.New(template.Path);
        }
    }

    [RelayCommand]
    private async Task Open()
    {
        await _appDeployToolkitProjectManager.Open();
    }
}
