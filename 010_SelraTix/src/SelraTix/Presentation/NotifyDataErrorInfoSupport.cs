namespace SelraTix.Presentation;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

/// <summary>
/// Base of models and view models: property change notification and per-property error lists.
/// It was missing from the code; written for its callers (SetProperty, OnPropertyChanged, the error
/// members that NotifyDataErrorInfoSupport2 calls). It holds no WPF code, so the plain library carries it.
/// </summary>
public abstract class NotifyDataErrorInfoSupport : INotifyPropertyChanged, INotifyDataErrorInfo
{
    private readonly Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();

    public event PropertyChangedEventHandler PropertyChanged;

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public bool HasErrors => errors.Values.Any(list => list.Count > 0);

    public IEnumerable GetErrors(string propertyName)
    {
        return propertyName != null && errors.TryGetValue(propertyName, out var list) ? list.ToList() : new List<string>();
    }

    protected virtual void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        OnPropertyChanged(propertyName);
    }

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected void AddError(string propertyName, string error)
    {
        if (!errors.TryGetValue(propertyName, out var list))
        {
            list = new List<string>();
            errors[propertyName] = list;
        }

        if (!list.Contains(error))
        {
            list.Add(error);
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }

    protected void RemoveError(string propertyName)
    {
        if (errors.Remove(propertyName))
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }

    protected void ClearErrors()
    {
        foreach (var propertyName in errors.Keys.ToList())
        {
            RemoveError(propertyName);
        }
    }
}
