namespace SelraTix.Toolbox;

/// <summary>
/// Marks a member that every constructor must set; it documents the rule and carries no check at
/// run time.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
internal sealed class MustInitializeAttribute : Attribute
{
}
