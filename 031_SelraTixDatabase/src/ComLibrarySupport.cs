/*
 * Loads mergemod.dll and evalcom2.dll once, in the class's static initializers, and creates a COM
 * object from each module by a fixed class ID. Each object is cast to the merge or validation
 * interface the callers use.
 */
using System;
using SelraTix.Database.Validation;
using MsmMergeTypeLib;
namespace SelraTix.Database
{
	internal class ComLibrarySupport
	{
		private static readonly LibraryModule MsmLibrary = LibraryModule.LoadModule("mergemod.dll");

		private static readonly LibraryModule Evalcom2Library = LibraryModule.LoadModule("evalcom2.dll");

		internal static IMsmMerge2 LoadMergeService()
		{
			Guid clsid = new Guid("F94985D5-29F9-4743-9805-99BC3F35B678");
			// The cast throws InvalidCastException if the created object does not implement the
			// interface.
			return (IMsmMerge2)ComHelper.CreateInstance(MsmLibrary, clsid);
		}

		internal static IValidate LoadEvalComService()
		{
			Guid clsid = new Guid("6E5E1910-8053-4660-B795-6B612E29BC58");
			return (IValidate)ComHelper.CreateInstance(Evalcom2Library, clsid);
		}
	}
}
