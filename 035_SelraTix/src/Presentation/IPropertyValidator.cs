/*
 * Contract that validates an object on behalf of the NotifyDataErrorInfoSupport instance passed
 * in.
 */
namespace SelraTix.Presentation
{
	public interface IPropertyValidator
	{
		bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate);
	}
}
