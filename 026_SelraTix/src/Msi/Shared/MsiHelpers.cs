/*
 * Picks the target file name out of a "short|long" name, keeping only the part before the first
 * colon.
 */
using System;

namespace SelraTix.Msi.Shared {
	public static class MsiHelpers {
		public static string GetTargetName(string fileName, bool useShortNames = false) {
			if (String.IsNullOrEmpty(fileName)) {
				return null;
			}

			string[] FileNameParts;
			string FileName;

			// For "PROG~1.TXT|Program.txt:x", the colon split leaves "PROG~1.TXT|Program.txt",
			// which yields "Program.txt" or, with useShortNames, "PROG~1.TXT".
			FileNameParts = fileName.Split(new char[] { ':' }, 3);

			FileName = FileNameParts[0];
			FileNameParts = FileName.Split(new char[] { '|' }, 2);
			if (FileNameParts.Length == 2) {
				FileName = useShortNames ? FileNameParts[0] : FileNameParts[1];
			}

			return FileName;
		}
	}
}
