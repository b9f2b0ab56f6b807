namespace SelraTix.Models;

/// <summary>
/// Model that bundles up the message details that might be presented in the MSI side (editable)
/// status bar.
/// </summary>
public class StatusBarUpdateModel
{
	public StatusBarUpdateModel(string firstText, string secondText)
	{
		// Both texts are set once and stay fixed after construction.
		FirstText = firstText;
		SecondText = secondText;
	}

	public string FirstText { get; private set; }

	public string SecondText { get; private set; }
}
