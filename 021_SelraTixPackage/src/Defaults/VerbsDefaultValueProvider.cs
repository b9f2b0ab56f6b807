/*
 * Gives a file association one default verb, Open, whose argument passes the quoted %1
 * placeholder. Each call builds a new list, so holders never share one.
 */
using System.Collections.Generic;

namespace SelraTix.Package.Defaults;

public class VerbsDefaultValueProvider : IDefaultValueProvider<FileAssociation, IList<Verb>>
{
	public IList<Verb> Provide(BasePackage package, FileAssociation propertyHolder)
	{
		List<Verb> result = [];

		Verb openVerb = new Verb
		{
			Name = "Open",
			Arguments = "\"%1\""
		};

		result.Add(openVerb);

		return result;
	}

	public object Provide(BasePackage package, object propertyHolder)
	{
		return Provide(package, (FileAssociation)propertyHolder);
	}
}
