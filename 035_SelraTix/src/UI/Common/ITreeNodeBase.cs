/*
 * Minimal tree node contract with a nullable parent link and a selection flag.
 */
namespace SelraTix.UI.Common
{
	internal interface ITreeNodeBase
	{
		ITreeNodeBase? Parent { get; }
		bool IsSelected { get; set; }
	}
}
