/*
 * Immutable description of one cabinet to build, holding a Media table row, a compression level
 * and a size in bytes. The cabinet name and build method are read from the row's Cabinet column
 * each time they are asked for.
 */
using System;
using SelraTix.Commons;
namespace SelraTix.Database
{
	public class CabBuildRequest
	{
		public CompressionLevel CompressionLevel
		{
			get;
			private set;
		}

		public MsiDataRow MediaRow
		{
			get;
			private set;
		}

		public long CabSizeInBytes
		{
			get;
			private set;
		}

		public string CabName
		{
			get
			{
				return MediaRow["Cabinet"].ValueAsString();
			}
		}

		public CabBuildMethod BuildMethod
		{
			get
			{
				// A leading '#' marks a cabinet stored inside the package, as in the Windows
				// Installer Media table. For example, "#data1.cab" gives Inside and "data1.cab"
				// gives Outside.
				if (CabName.IsEmpty())
				{
					return CabBuildMethod.Noncompressed;
				}
				if (CabName.StartsWith("#"))
				{
					return CabBuildMethod.Inside;
				}
				return CabBuildMethod.Outside;
			}
		}

		public CabBuildRequest(MsiDataRow mediaRow, CompressionLevel compressionLevel, long cabSizeInBytes)
		{
			MediaRow = mediaRow;
			CompressionLevel = compressionLevel;
			CabSizeInBytes = cabSizeInBytes;
		}
	}
}
