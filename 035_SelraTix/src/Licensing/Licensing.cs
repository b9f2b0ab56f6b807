/*
 * Enumerations for license status, type and edition. The EnumMember values give the short codes
 * used when these values are serialized by data contract.
 */
using System.Runtime.Serialization;

namespace SelraTix.Licensing
{
	public enum LicenseStatus
	{
		VALID = 1,
		INVALID = 2
	}
	public enum LicenseType
	{
		[EnumMember(Value = "P")] 
		Perpetual = 0,
		[EnumMember(Value = "S")] 
		Subscription = 1
	}

	public enum LicenseEdition
	{
		[EnumMember(Value = "T")] Trial = 0,
		[EnumMember(Value = "P")] Pro = 1,
		[EnumMember(Value = "SP")] SP = 2
	}
}
