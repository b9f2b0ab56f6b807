using CommunityToolkit.Mvvm.ComponentModel;

namespace MasterWrapper.UI.Help;

/// <summary>
/// The "available in Pro" dialog: a message naming the feature, or a given text, and the link to
/// the Pro edition.
/// </summary>
internal partial class ProFeatureDialogViewModel : ObservableObject
{
    private const string DefaultMessage = "Upgrade to Master Wrapper Pro to unlock all features.";

    public enum ProFeature
    {
        ScriptExplorer,
        Blueprints,
    }

    public ProFeatureDialogViewModel()
        : this(DefaultMessage)
    {
    }

    public ProFeatureDialogViewModel(string message)
    {
        Message = message;
    }

    public ProFeatureDialogViewModel(ProFeature feature)
        : this(feature switch
        {
            ProFeature.ScriptExplorer => "Script Explorer is only available for Pro users.",
            ProFeature.Blueprints => "Blueprints are only available for Pro users.",
            _ => DefaultMessage,
        })
    {
    }

    public string Title => "Pro feature";

    public string Message { get; }

    public string ProUrl => "https://product.example/master-wrapper/pro";
}
