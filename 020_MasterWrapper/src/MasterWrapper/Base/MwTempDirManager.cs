/*
 * Keeps one fixed folder under the user's temp path for scratch files: callers create it, get
 * unique file paths in it, test paths against it, and empty it.
 */
using SelraTix.Commons;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MasterWrapper.Base {
	public static class MwTempDirManager {
		private static readonly string AppTempDirName = Path.Combine("SelraTix\\MasterWrapper");

		private static readonly string TempDirPath = Path.Combine(Path.GetTempPath(), AppTempDirName);

		public static string GetTempDirPath() => TempDirPath;

		/// <summary>
		/// GetTempFileName makes an empty file in the system temp folder; only its unique name is
		/// reused here, and nothing is created under TempDirPath.
		/// </summary>
		public static string GetTempFilePath() => Path.Combine(TempDirPath, Path.GetFileName(Path.GetTempFileName()));

		public static void CreateTempDirs() {
			if (!Directory.Exists(TempDirPath)) {
				Directory.CreateDirectory(TempDirPath);
			}
		}

		public static void ClearTempDirs() {
			SafeExecute(() => {
				DirectoryInfo tempDirInfo = new(TempDirPath);
				// Only top-level files are deleted. The first exception silently ends the loop, so
				// later files may remain.
				foreach (FileInfo tempFileInfo in tempDirInfo.GetFiles()) {
					tempFileInfo.Delete();
				}
			});
		}

		public static bool IsTempDir(string path) => path.SafeToString().StartsWith(GetTempDirPath());

		private static void SafeExecute(Action action) {
			try {
				action();
			} catch {
				//Do nothing
			}
		}
	}
}
