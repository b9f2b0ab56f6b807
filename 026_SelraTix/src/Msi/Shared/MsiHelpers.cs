using System;

namespace SelraTix.Msi.Shared {
	public static class MsiHelpers {
		/// <summary>
		/// Names of the form "short|long" return the long part unless useShortNames is set; a name
		/// with no "|" is returned as is.
		/// </summary>
		public static string GetTargetName(string fileName, bool useShortNames = false) {
			if (String.IsNullOrEmpty(fileName)) {
				return null;
			}

			string[] FileNameParts;
			string FileName;

			// Exactly three colon-separated parts mean a source:target pair; only the first,
			// recombined, becomes the name.
			FileNameParts = fileName.Split(new char[] { ':' }, 3);
			if (FileNameParts.Length == 3) {
				FileNameParts = fileName.Split(new char[] { ':', '|' }, 4);
				if (FileNameParts.Length == 4) {
					FileNameParts = new string[] { FileNameParts[0] + "|" + FileNameParts[2], FileNameParts[1] + "|" + FileNameParts[3] };
				} else {
					// Without a "|", the first and second parts are joined into a "short|long"
					// pair.
					FileNameParts = new string[] { FileNameParts[0] + "|" + FileNameParts[1], FileNameParts[1] + "|" + FileNameParts[2] };
				}
			}

			FileName = FileNameParts[0];
			FileNameParts = FileName.Split(new char[] { '|' }, 2);
			if (FileNameParts.Length == 2) {
				FileName = useShortNames ? FileNameParts[0] : FileNameParts[1];
			}

			return FileName;
		}
	}
}
