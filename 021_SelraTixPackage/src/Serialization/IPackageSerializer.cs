/*
 * Converts objects to and from JSON text and escapes single string values.
 */
namespace SelraTix.Package.Serialization;

public interface IPackageSerializer
{
	T Deserialize<T>(string json);

	string Serialize<T>(T obj);

	string Escape(string value);
}
