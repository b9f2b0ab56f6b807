namespace SelraTix.WinUI.Commons;

/// <summary>
/// Represents the state of a window
/// </summary>
public enum WindowState
{
    /// <summary>
    /// The window is restored to its original size or position
    /// </summary>
    Restored,
    
    /// <summary>
    /// The window was minimized
    /// </summary>
    Minimized,
    
    /// <summary>
    /// The window was maximized
    /// </summary>
    Maximized,
}

/// <summary>
/// An interface for getting and saving window position on startup.
/// Can be implemented in user's settings for basic window positioning settings
/// </summary>
public interface IWindowStartupPositionSettings
{
    /// <summary>
    /// The top part of the window shown on startup
    /// </summary>
    int? WindowTop { get; set; }
    
    /// <summary>
    /// The left part of the window shown on startup
    /// </summary>
    int? WindowLeft { get; set; }
    
    /// <summary>
    /// The height of the window shown on startup
    /// </summary>
    int? WindowHeight { get; set; }
    
    /// <summary>
    /// The width of the window shown on startup
    /// </summary>
    int? WindowWidth { get; set; }

    /// <summary>
    /// The display where the window should be shown on startup
    /// </summary>
    ulong? DisplayId {get;set;}

    /// <summary>
    /// The state (Restored/Minimized/Maximized) of the window shown on startup
    /// </summary>
    WindowState? WindowState { get; set; }

    /// <summary>
    /// Saves the current changes to the settings
    /// </summary>
    void Save();
}
