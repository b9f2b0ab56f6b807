using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SelraTix.Commons.BaseClasses;

/// <summary>
/// Base for objects that notify bindings of property changes. 035 imports it with "using static"
/// only; nothing calls its members.
/// </summary>
public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
