/*
 * Predicate contract deciding whether a selectable object matches a matcher, with an untyped and a
 * typed form.
 */
namespace SelraTix.Config
{
	public interface IConfigSelector
	{
		bool Select(object matcher, object selectable);
	}
	public interface IConfigSelector<in M, in S> : IConfigSelector
	{
		bool Select(M matcher, S selectable);
	}
}
