/*
 * Contract that resolves a prefixed value either to a data row or to text.
 */
using SelraTix.Database;

namespace SelraTix.Services
{
	public interface IFormattedExpressionResolver
	{
		MsiDataRow ResolveRow(string valueWithPrefix);
		string ResolveText(string valueWithPrefix);
	}
}
