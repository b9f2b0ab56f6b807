using System.Diagnostics.CodeAnalysis;

namespace SelraTix.WinUI.Commons.Dialogs;

/// <summary>
/// The view type a dialog registry maps a view-model type to; DialogManager creates it through its
/// public parameterless constructor.
/// </summary>
public sealed record TypeDescriptor([property: DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] Type Type);
