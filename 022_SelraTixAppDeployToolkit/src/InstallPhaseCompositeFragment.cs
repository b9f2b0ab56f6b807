namespace SelraTix.AppDeployToolkit;

/// <summary>
/// When AddExtraNewLines is true, phase scripts are surrounded by blank lines on write.
/// </summary>
public class InstallPhaseCompositeFragment(int level, bool addExtraNewLines = true)
    : CompositeTextFragment(level)
{
    public bool AddExtraNewLines { get; } = addExtraNewLines;
}
