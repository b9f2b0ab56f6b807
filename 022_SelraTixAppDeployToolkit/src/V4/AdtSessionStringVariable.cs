/*
 * Wraps a string session variable, routing every Value read and write through overridable hooks
 * around RawValue.
 */
namespace SelraTix.AppDeployToolkit.V4;

public class AdtSessionStringVariable(HashTable adtSession, string variableName, bool optional = false) : AdtSessionVariable<string>(adtSession, variableName, optional, "''")
{
    public override string Value { get => ReadVariable(RawValue); set => RawValue = WriteVariable(value); }

    /// <summary>
    /// Subclasses override these hooks to convert values; by default both return their input
    /// unchanged.
    /// </summary>
    protected virtual string ReadVariable(string fromFragment) => fromFragment;

    protected virtual string WriteVariable(string fromValue) => fromValue;
}
