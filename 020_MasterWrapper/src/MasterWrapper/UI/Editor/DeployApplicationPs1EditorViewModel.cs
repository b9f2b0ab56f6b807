using SelraTix.Licensing;
using MasterWrapper.AppDeployToolkit;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using MasterWrapper.UI.Events;

namespace MasterWrapper.UI.Editor;

/// <summary>
/// Model for the Editor tab for editing the PSAppDeployToolkit DeployApplication.ps1 PowerShell script.
/// </summary>
internal class DeployApplicationPs1EditorViewModel : AbstractAppDeployToolkitEditableViewModel
{
    private string? _text;

    public DeployApplicationPs1EditorViewModel()
    {
        // This will propagate the change of Editor tab properties
        // to the global change bus (IsModified and other props)
        PropertyChanged += (o, e) => WeakReferenceMessenger.Default.Send(new GlobalPropertyChangedEvent());
    }

    public string? Text
    {
        get => _text;
        set => SetProperty(ref _text, value);
    }

    public bool IsProLicense
    {
        get
        {
            var licenseManager = Ioc.Default.GetService<LicenseManager>();
            return licenseManager.IsProLicense;
        }
    }

    protected override void DoClose()
    {
        Text = null!;
    }

    protected override void DoOpen(AppDeployToolkitProject project)
    {
        // Loads the whole script text, so edits in other tabs only show here if they were saved
        // into the project first.
        Text = project.DeployApplicationPs1File.Text!;
    }

    protected override void DoSave(AppDeployToolkitProject project)
    {
        // Update manually edited script
        project.DeployApplicationPs1File.Text = Text!;
    }

    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        // Editable whenever a script file is present, with no section match required.
        return project.DeployApplicationPs1File is not null;
    }
}
