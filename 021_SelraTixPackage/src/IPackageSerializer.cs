/*
 * Declares generic conversion between objects and strings, plus a string-to-string Escape
 * operation.
 */
#nullable disable

namespace SelraTix.Package
{
	public interface IPackageSerializer
	{
		T Deserialize<T>(string json);
		string Serialize<T>(T obj);
		string Escape(string value);
	}
}
