/*
 * The untyped Provide lets reflection call any provider; the generic form adds a typed holder and
 * result.
 */
namespace SelraTix.Package.Defaults;

public interface IDefaultValueProvider
{
	object Provide(BasePackage package, object propertyHolder);
}

public interface IDefaultValueProvider<T1, T2> : IDefaultValueProvider
{
	T2 Provide(BasePackage package, T1 propertyHolder);
}
