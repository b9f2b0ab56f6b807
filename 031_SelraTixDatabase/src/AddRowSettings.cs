/*
 * Mutable settings object with three auto-properties and no logic of its own.
 */
namespace SelraTix.Database
{
	public class AddRowSettings
	{
		public string PkColumnToAppend
		{
			get;
			set;
		}

		public string KeySuffix
		{
			get;
			set;
		}

		public KeyGenerationMode KeyGenerationMode
		{
			get;
			set;
		}
	}
}
