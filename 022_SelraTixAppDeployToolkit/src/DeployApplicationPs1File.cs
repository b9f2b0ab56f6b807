/*
 * Holds a script's text and its parsed fragment tree. Read stores the text, builds the tree, lets
 * the subclass fill the phase properties, then has SessionVariables read the raw text. Write turns
 * the tree back into text and lets SessionVariables rewrite it by reference. Setting Text repeats
 * the whole Read.
 */
namespace SelraTix.AppDeployToolkit;

public abstract class DeployApplicationPs1File
    : ITextFragment
{
    private RootFragment _psFile;

    private string _text;

    /// <summary>
    /// Runs from the base constructor, before any derived constructor body, and must set
    /// SessionVariables, which Read and Write use without a null check.
    /// </summary>
    protected abstract void InitFragments(RootFragment psFile);

    public DeployApplicationPs1File(string text)
    {
        this.Read(text);
    }

    public string Text
    {
        get => _text;
        set => this.Read(value);
    }

    public IAdtSessionVariables? SessionVariables { get; protected set; }

    public IPreInstallScript? PreInstall { get; protected set; }

    public IInstallPhaseFragment? Install { get; protected set; }

    public IPostInstallPhaseFragment? PostInstall { get; protected set; }

    public IPreInstallPhaseFragment? PreUninstall { get; protected set; }

    public IInstallPhaseFragment? Uninstall { get; protected set; }

    public IPostInstallPhaseFragment? PostUninstall { get; protected set; }

    public IPreInstallPhaseFragment? PreRepair { get; protected set; }

    public IInstallPhaseFragment? Repair { get; protected set; }

    public IPostInstallPhaseFragment? PostRepair { get; protected set; }

    public void Write()
    {
        this._text = _psFile.Text;
        this.SessionVariables!.Write(ref _text);
    }

    public void Read(string text)
    {
        this._text = text;
        this._psFile = Ps1FileFragmentBuilder.Default.Build(text);

        this.InitFragments(_psFile);
        this.SessionVariables!.Read(text);
    }
}
