namespace SelraTix.Msi.UI
{
	/// <summary>
	/// Marks a page on which the window offers the update settings.
	/// </summary>
	public interface ISettingsViewModelAware
	{
	}
}
