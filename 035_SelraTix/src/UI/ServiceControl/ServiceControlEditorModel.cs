/*
 * Wraps one row of the ServiceControl table so the editor can bind to its columns, and each
 * property reads from and writes straight to that row. Name and Component_ go through
 * SetPropertyWithValidaton so their required-field validators run, while the other setters write
 * the row and raise a change notice directly. The integer Event column holds a set of flags. Six
 * boolean properties each test, set or clear one flag and then raise the notice for Event, so
 * every binding to that column stays in step. The nested validator fails only when all six flags
 * are clear.
 */
namespace SelraTix.UI.ServiceControl;

using System;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;

/// <summary>
/// Every property reads and writes Row by column name, so the strings used here must match the
/// ServiceControl table's column names.
/// </summary>
public class ServiceControlEditorModel : GenericSmartUIEditorModel
{
    #region Constructors

    public ServiceControlEditorModel(MsiDataRow row) : base(row)
    {
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Primary key column of the row; InsertNew in the view model overwrites it with a generated
    /// unique key before the row is added.
    /// </summary>
    public object ServiceControl
    {
        get
        {
            return this.Row["ServiceControl"].Value;
        }
        set
        {
            this.Row["ServiceControl"].Value = value;
            this.OnPropertyChanged("ServiceControl");
        }
    }

    /// <summary>
    /// Exposed as ServiceName but stored in the Name column; the attribute is keyed by ServiceName,
    /// the same name passed to SetPropertyWithValidaton below.
    /// </summary>
    [PropertyValidator("ServiceName", Validator = typeof(FieldRequiredValidator), Error = "Service Name is required")]
    public object ServiceName
    {
        get
        {
            return this.Row["Name"].Value;
        }
        set
        {
            // The lambda ignores its val argument and writes the captured setter value, so the row
            // gets exactly what the setter received.
            this.SetPropertyWithValidaton((val) =>
            {
                this.Row["Name"].Value = value;
            }, value, "ServiceName");
        }
    }

    /// <summary>
    /// Raw flag value of the Event column; the six Is... properties below read and change this same
    /// integer one bit at a time.
    /// </summary>
    public object Event
    {
        get
        {
            return this.Row["Event"].Value;
        }
        set
        {
            this.Row["Event"].Value = value;
            this.OnPropertyChanged("Event");
        }
    }

    public object Arguments
    {
        get
        {
            return this.Row["Arguments"].Value;
        }
        set
        {
            this.Row["Arguments"].Value = value;
            this.OnPropertyChanged("Arguments");
        }
    }

    /// <summary>
    /// Stored as 1 or 0 in the Wait column; the getter treats any value of 1 or more as true, so a
    /// stored 2 also reads as waiting.
    /// </summary>
    public bool Wait
    {
        get
        {
            return this.Row["Wait"].Value.ToInt() >= 1;
        }
        set
        {
            if (value)
            {
                this.Row["Wait"].Value = 1;
            }
            else
            {
                this.Row["Wait"].Value = 0;
            }

            this.OnPropertyChanged("Wait");
        }
    }

    /// <summary>
    /// Exposed as ComponentFK but stored in the Component_ column, which InsertNew looks up as a
    /// key of the Component table; validated as required like ServiceName.
    /// </summary>
    [PropertyValidator("ComponentFK", Validator = typeof(FieldRequiredValidator), Error = "Component is required")]
    public object ComponentFK
    {
        get
        {
            return this.Row["Component_"].Value;
        }
        set
        {
            this.SetPropertyWithValidaton((val) =>
            {
                this.Row["Component_"].Value = value;
            }, value, "ComponentFK");
        }
    }

    /// <summary>
    /// Raises the change notice for Event after a flag setter runs; the flag setters raise no
    /// notice under their own property names.
    /// </summary>
    private void RefreshEventColumn()
    {
        this.OnPropertyChanged("Event");
    }

    /// <summary>
    /// The getter casts the Event integer to the flag enum and tests one bit; Convert.ToInt32 turns
    /// a null value into 0, so an empty column reads as no events selected.
    /// </summary>
    [PropertyValidator("IsStartOnIntsall", Validator = typeof(IsSerivceControlEventSelected), Error = "At least one event must be selected")]
    public bool IsStartOnIntsall
    {
        get
        {
            var eventTypes = (MsiDatabaseConstants.ServiceControlEventTypes)Convert.ToInt32(this.Row["Event"].Value);
            return eventTypes.HasFlag(MsiDatabaseConstants.ServiceControlEventTypes.StartOnInstall);
        }

        set
        {
            if (value)
            {
                var eventValue = Convert.ToInt32(this.Row["Event"].Value);
                // OR sets this bit and keeps the others, e.g. if Event already holds
                // StopOnInstall, the result holds both StopOnInstall and StartOnInstall.
                this.Row["Event"].Value = (eventValue | (int)MsiDatabaseConstants.ServiceControlEventTypes.StartOnInstall);
            }
            else
            {
                var eventValue = Convert.ToInt32(this.Row["Event"].Value);
                // AND with the complement clears only this bit; clearing a bit that is already
                // clear leaves Event unchanged.
                this.Row["Event"].Value = (eventValue & ~(int)MsiDatabaseConstants.ServiceControlEventTypes.StartOnInstall);
            }

            this.RefreshEventColumn();
        }
    }

    /// <summary>
    /// Same read-modify-write pattern as IsStartOnIntsall, applied to the StopOnInstall flag.
    /// </summary>
    [PropertyValidator("IsStopOnIntsall", Validator = typeof(IsSerivceControlEventSelected), Error = "At least one event must be selected")]
    public bool IsStopOnIntsall
    {
        get
        {
            var eventTypes = (MsiDatabaseConstants.ServiceControlEventTypes)Convert.ToInt32(this.Row["Event"].Value);
            return eventTypes.HasFlag(MsiDatabaseConstants.ServiceControlEventTypes.StopOnInstall);
        }

        set
        {
            if (value)
            {
                var eventValue = Convert.ToInt32(this.Row["Event"].Value);
                this.Row["Event"].Value = (eventValue | (int)MsiDatabaseConstants.ServiceControlEventTypes.StopOnInstall);
            }
            else
            {
                var eventValue = Convert.ToInt32(this.Row["Event"].Value);
                this.Row["Event"].Value = (eventValue & ~(int)MsiDatabaseConstants.ServiceControlEventTypes.StopOnInstall);
            }

            this.RefreshEventColumn();
        }
    }

    /// <summary>
    /// Same pattern, applied to the DeleteOnInstall flag.
    /// </summary>
    [PropertyValidator("IsDeleteOnIntsall", Validator = typeof(IsSerivceControlEventSelected), Error = "At least one event must be selected")]
    public bool IsDeleteOnIntsall
    {
        get
        {
            var eventTypes = (MsiDatabaseConstants.ServiceControlEventTypes)Convert.ToInt32(this.Row["Event"].Value);
            return eventTypes.HasFlag(MsiDatabaseConstants.ServiceControlEventTypes.DeleteOnInstall);
        }

        set
        {
            if (value)
            {
                var eventValue = Convert.ToInt32(this.Row["Event"].Value);
                this.Row["Event"].Value = (eventValue | (int)MsiDatabaseConstants.ServiceControlEventTypes.DeleteOnInstall);
            }
            else
            {
                var eventValue = Convert.ToInt32(this.Row["Event"].Value);
                this.Row["Event"].Value = (eventValue & ~(int)MsiDatabaseConstants.ServiceControlEventTypes.DeleteOnInstall);
            }

            this.RefreshEventColumn();
        }
    }

    /// <summary>
    /// Same pattern, applied to the StartOnUninstall flag.
    /// </summary>
    [PropertyValidator("IsStartOnUnintsall", Validator = typeof(IsSerivceControlEventSelected), Error = "At least one event must be selected")]
    public bool IsStartOnUnintsall
    {
        get
        {
            var eventTypes = (MsiDatabaseConstants.ServiceControlEventTypes)Convert.ToInt32(this.Row["Event"].Value);
            return eventTypes.HasFlag(MsiDatabaseConstants.ServiceControlEventTypes.StartOnUninstall);
        }

        set
        {
            if (value)
            {
                var eventValue = Convert.ToInt32(this.Row["Event"].Value);
                this.Row["Event"].Value = (eventValue | (int)MsiDatabaseConstants.ServiceControlEventTypes.StartOnUninstall);
            }
            else
            {
                var eventValue = Convert.ToInt32(this.Row["Event"].Value);
                this.Row["Event"].Value = (eventValue & ~(int)MsiDatabaseConstants.ServiceControlEventTypes.StartOnUninstall);
            }

            this.RefreshEventColumn();
        }
    }

    /// <summary>
    /// Same pattern, applied to the StopOnUninstall flag.
    /// </summary>
    [PropertyValidator("IsStopOnUnintsall", Validator = typeof(IsSerivceControlEventSelected), Error = "At least one event must be selected")]
    public bool IsStopOnUnintsall
    {
        get
        {
            var eventTypes = (MsiDatabaseConstants.ServiceControlEventTypes)Convert.ToInt32(this.Row["Event"].Value);
            return eventTypes.HasFlag(MsiDatabaseConstants.ServiceControlEventTypes.StopOnUninstall);
        }

        set
        {
            if (value)
            {
                var eventValue = Convert.ToInt32(this.Row["Event"].Value);
                this.Row["Event"].Value = (eventValue | (int)MsiDatabaseConstants.ServiceControlEventTypes.StopOnUninstall);
            }
            else
            {
                var eventValue = Convert.ToInt32(this.Row["Event"].Value);
                this.Row["Event"].Value = (eventValue & ~(int)MsiDatabaseConstants.ServiceControlEventTypes.StopOnUninstall);
            }

            this.RefreshEventColumn();
        }
    }

    /// <summary>
    /// Same pattern, applied to the DeleteOnUninstall flag.
    /// </summary>
    [PropertyValidator("IsDeleteOnUnintsall", Validator = typeof(IsSerivceControlEventSelected), Error = "At least one event must be selected")]
    public bool IsDeleteOnUnintsall
    {
        get
        {
            var eventTypes = (MsiDatabaseConstants.ServiceControlEventTypes)Convert.ToInt32(this.Row["Event"].Value);
            return eventTypes.HasFlag(MsiDatabaseConstants.ServiceControlEventTypes.DeleteOnUninstall);
        }

        set
        {
            if (value)
            {
                var eventValue = Convert.ToInt32(this.Row["Event"].Value);
                this.Row["Event"].Value = (eventValue | (int)MsiDatabaseConstants.ServiceControlEventTypes.DeleteOnUninstall);
            }
            else
            {
                var eventValue = Convert.ToInt32(this.Row["Event"].Value);
                this.Row["Event"].Value = (eventValue & ~(int)MsiDatabaseConstants.ServiceControlEventTypes.DeleteOnUninstall);
            }

            this.RefreshEventColumn();
        }
    }

    #endregion

    #region Private Classes

    /// <summary>
    /// Shared by all six flag properties, so each of them reports the same error while no event is
    /// selected. It ignores objectToValidate and re-reads the flags from sender, which must be a
    /// ServiceControlEditorModel or the cast throws.
    /// </summary>
    private class IsSerivceControlEventSelected : IPropertyValidator
    {
        public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
        {
            var model = (ServiceControlEditorModel)sender;
            // Fails only when every one of the six flags is clear, e.g. an Event of 0; any single
            // set flag passes.
            if ((!model.IsStartOnIntsall) && (!model.IsStopOnIntsall) && (!model.IsDeleteOnIntsall) &&
                (!model.IsStartOnUnintsall) && (!model.IsStopOnUnintsall) && (!model.IsDeleteOnUnintsall))
            {
                return false;
            }

            return true;
        }
    }

    #endregion
}
