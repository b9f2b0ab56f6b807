using System;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.AppDeployToolkit;
using MasterWrapper.UI.Messages;

namespace MasterWrapper.UI;

/// <summary>
/// Base of the pages that edit a part of the open project. Open and ReadScript read the project into
/// the page (or reset it when the part cannot be edited), Saving and WriteScript write the page back,
/// Close resets it. A change the user makes on the page marks the project modified.
/// </summary>
internal abstract partial class AbstractAppDeployToolkitViewModel : ObservableRecipient, IProjectActionProcessor
{
    private static readonly Version V414 = new(4, 1, 4);

    private bool _isUpdating;

    [ObservableProperty]
    private bool _isEditable;

    [ObservableProperty]
    private bool _isV4Project;

    [ObservableProperty]
    private bool _isV414Project;

    protected AbstractAppDeployToolkitViewModel()
    {
        PropertyChanged += AbstractAppDeployToolkitViewModel_PropertyChanged;
    }

    public virtual void Process(ProjectActionProcessorArgs args)
    {
        switch (args.Action)
        {
            case ProjectAction.Open:
            case ProjectAction.ReadScript:
                Update(() =>
                {
                    IsV4Project = args.Project.MajorVersion == AdtVersion.V4;
                    IsV414Project = IsV4Project && args.Project.Version >= V414;
                    IsEditable = EvaluateIfEditable(args.Project);
                    if (IsEditable)
                    {
                        DoRead(args.Project, args.Action);
                    }
                    else
                    {
                        DoReset();
                    }
                });
                break;
            case ProjectAction.Saving:
            case ProjectAction.WriteScript:
                if (IsEditable)
                {
                    DoWrite(args.Project);
                }
                break;
            case ProjectAction.Close:
                Update(() =>
                {
                    IsEditable = false;
                    IsV4Project = false;
                    IsV414Project = false;
                    DoReset();
                });
                break;
        }
    }

    /// <summary>
    /// True while the page is read from the project or reset, when changes are not the user's.
    /// </summary>
    protected bool IsUpdating => _isUpdating;

    protected abstract void DoRead(AppDeployToolkitProject project, ProjectAction projectAction);

    protected abstract void DoWrite(AppDeployToolkitProject project);

    protected abstract void DoReset();

    protected abstract bool EvaluateIfEditable(AppDeployToolkitProject project);

    /// <summary>
    /// For changes property notifications do not carry (collections); reading the project sends none.
    /// </summary>
    protected void SendProjectModifiedMessages()
    {
        if (!_isUpdating)
        {
            Messenger.Send(new ProjectModifiedMessage());
        }
    }

    private void Update(Action action)
    {
        _isUpdating = true;
        try
        {
            action();
        }
        finally
        {
            _isUpdating = false;
        }
    }

    private void AbstractAppDeployToolkitViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(IsEditable) or nameof(IsV4Project) or nameof(IsV414Project) or nameof(IsActive))
        {
            return;
        }

        if (IsEditable)
        {
            SendProjectModifiedMessages();
        }
    }
}
