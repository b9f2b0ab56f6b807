using SelraTix.WinUI.Commons;

namespace SelraTix.Toolbox.Config
{
    /// <summary>
    /// Window placement and UI choices, stored in the MptAppSettings store under "UI.*" keys.
    /// </summary>
    public class MptUISettings : IWindowStartupPositionSettings
    {
        private readonly MptAppSettings _settings;

        public MptUISettings(MptAppSettings settings)
        {
            _settings = settings;
        }

        public int? WindowTop
        {
            get => _settings.Get<int?>("UI.WindowTop");
            set => _settings.Set("UI.WindowTop", value);
        }

        public int? WindowLeft
        {
            get => _settings.Get<int?>("UI.WindowLeft");
            set => _settings.Set("UI.WindowLeft", value);
        }

        public int? WindowHeight
        {
            get => _settings.Get<int?>("UI.WindowHeight");
            set => _settings.Set("UI.WindowHeight", value);
        }

        public int? WindowWidth
        {
            get => _settings.Get<int?>("UI.WindowWidth");
            set => _settings.Set("UI.WindowWidth", value);
        }

        public ulong? DisplayId
        {
            get => _settings.Get<ulong?>("UI.DisplayId");
            set => _settings.Set("UI.DisplayId", value);
        }

        public WindowState? WindowState
        {
            get => _settings.Get<WindowState?>("UI.WindowState");
            set => _settings.Set("UI.WindowState", value);
        }

        /// <summary>
        /// Null until the user answers; callers treat null as their own default.
        /// </summary>
        public bool? ShowSettingsOnAddTenant
        {
            get => _settings.Get<bool?>("UI.ShowSettingsOnAddTenant");
            set => _settings.Set("UI.ShowSettingsOnAddTenant", value);
        }

        public void Save()
        {
            _settings.Save();
        }
    }
}
