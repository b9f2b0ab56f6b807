namespace SelraTix.AppDeployToolkit.V4;

public class AdtSessionStringVariable(HashTable adtSession, string variableName, bool optional = false) : AdtSessionVariable<string>(adtSession, variableName, optional)
{
    /// <summary>
    /// Identity conversion: the fragment text is the stored value, so reads and writes round-trip
    /// unchanged.
    /// </summary>
    protected override string ReadVariable(string fromFragment) => fromFragment;

    protected override string WriteVariable(string fromValue) => fromValue;
}
