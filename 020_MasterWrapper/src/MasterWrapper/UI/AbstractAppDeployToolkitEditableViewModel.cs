/*
 * Base class for view models that edit one part of a project. Open and Refresh first ask the
 * subclass, through EvaluateIfEditable, whether this project can be edited here, and load it with
 * DoOpen only if it can. Save writes back through DoSave only while editable. Close clears the
 * flag before DoClose resets the subclass.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MasterWrapper.AppDeployToolkit;

namespace MasterWrapper.UI;

/// <summary>
/// AbstractAppDeployToolkitEditableViewModel
/// </summary>
public abstract class AbstractAppDeployToolkitEditableViewModel : ObservableObject, IAppDeployToolkitEditableViewModel
{
    private bool _isEditable;

    #region Properties

    public bool IsEditable
    {
        get { return _isEditable; }
        set { SetProperty(ref _isEditable, value); }
    }

    #endregion

    #region IAppDeployToolkitEditable Methods

    /// <summary>
    /// Open
    /// </summary>
    public void Open(AppDeployToolkitProject project)
    {
        // The flag is set before DoOpen runs, so bindings and DoOpen see the new state. When it is
        // false nothing is loaded, and the earlier values stay.
        IsEditable = EvaluateIfEditable(project);
        if (IsEditable)
        {
            DoOpen(project);
        }
    }

    /// <summary>
    /// Save
    /// </summary>
    public void Save(AppDeployToolkitProject project)
    {
        if (IsEditable)
        {
            DoSave(project);
        }
    }

    /// <summary>
    /// Close
    /// </summary>
    public void Close()
    {
        IsEditable = false;
        DoClose();
    }

    /// <summary>
    /// Refresh
    /// </summary>
    public void Refresh(AppDeployToolkitProject project)
    {
        // Unlike Open, a project that is no longer editable also runs DoClose, which clears fields
        // left over from a previous open.
        IsEditable = EvaluateIfEditable(project);
        if (IsEditable)
        {
            DoOpen(project);
        }
        else
        {
            DoClose();
        }
    }

    #endregion IAppDeployToolkitEditable Methods

    #region Absract Methods

    /// <summary>
    /// DoOpen
    /// </summary>
    protected abstract void DoOpen(AppDeployToolkitProject project);

    /// <summary>
    /// DoSave
    /// </summary>
    protected abstract void DoSave(AppDeployToolkitProject project);

    /// <summary>
    /// DoClose
    /// </summary>
    protected abstract void DoClose();

    /// <summary>
    /// EvaluateIfEditable
    /// </summary>
    protected abstract bool EvaluateIfEditable(AppDeployToolkitProject project);

    #endregion Absract Methods
}
