/*
 * Generic contract that maps one input value to one output value.
 */
namespace SelraTix.Config
{
	public interface IValueResolver<In, Out>
	{
		Out Resolve(In inObject);
	}
}
