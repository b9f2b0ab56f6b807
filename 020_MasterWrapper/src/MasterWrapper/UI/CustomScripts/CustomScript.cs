/*
 * Observable list entry pairing a script file path with a display name; GetScript reads the file's
 * text from Path on every call, so it reflects the current state on disk.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MasterWrapper.UI.CustomScripts;

internal class CustomScript : ObservableObject
{
    private string _path = null!;
    private string _name = null!;

    public CustomScript(string path, string name)
    {
        Path = path;
        Name = name;
    }

    public string Path
    {
        get => _path;
        set => SetProperty(ref _path, value);
    }

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public string GetScript()
    {
        return System.IO.File.ReadAllText(_path);
    }
}
