/*
 * Prepares the updater's root, downloads and logs directories and deletes old installer logs.
 * TryCreateDirectories creates them in that order and stops at the first failure, returning its
 * message. It rejects any directory that equals a special folder, is a reparse point before or
 * after its permissions are set, or (downloads and logs only) contains a reparse-point entry. Each
 * directory drops inherited permissions, gets full control for LocalSystem and Administrators and
 * read/execute for Users, and is owned by Administrators. Cleanup deletes "*.log" files not
 * accessed within the configured retention days.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using SelraTix.Updater.Api;
using SelraTix.Updater.Api.Config;

namespace SelraTix.Updater {
	internal class TemporaryFileManager {
		private readonly UpdaterConfig _config;
		private readonly TemporaryDirectory _temporaryDirectory;

		public TemporaryFileManager(UpdaterConfig config) {
			_config = config;
			_temporaryDirectory = new TemporaryDirectory(config);
		}

		public TemporaryDirectory TemporaryDirectory => _temporaryDirectory;
		public string DownloadsDirectory => _temporaryDirectory.DownloadsDirectory;

		public string LogsDirectory => _temporaryDirectory.LogsDirectory;

		public bool TryCreateDirectories(out string message) {
			if (!TryCreateAndSecureDirectory(_temporaryDirectory.RootDirectory, false, out message)) {
				return false;
			}

			if (!TryCreateAndSecureDirectory(_temporaryDirectory.DownloadsDirectory, true, out message)) {
				return false;
			}

			if (!TryCreateAndSecureDirectory(_temporaryDirectory.LogsDirectory, true, out message)) {
				return false;
			}

			return true;
		}

		public void Cleanup() {
			// A null retention keeps installer logs indefinitely.
			if (_config.Logging.InstallerLogsRetentionDays is not null) {
				// With a retention of 7, files last accessed more than 7 days before now are
				// deleted.
				var deleteLogsOlderThan = DateTime.Now.AddDays(-_config.Logging.InstallerLogsRetentionDays.Value);
				CleanupServiceFiles(_temporaryDirectory.LogsDirectory, "*.log", deleteLogsOlderThan);
			}
		}

		private static bool TryCreateAndSecureDirectory(string path, bool validateFilesForReparsePoint, out string message) {
			message = default;

			if (string.IsNullOrWhiteSpace(path)) {
				message = $"Invalid directory path.";
				return false;
			}

			// Only an exact, case-insensitive match with a special folder path is rejected; a
			// subfolder of one passes this check.
			foreach (Environment.SpecialFolder value in Enum.GetValues(typeof(Environment.SpecialFolder))) {
				string specialFolder = Environment.GetFolderPath(value);
				if (path.Equals(specialFolder, StringComparison.OrdinalIgnoreCase)) {
					message = $"Directory \"{path}\" matches a special folder.";
					return false;
				}
			}

			// CreateDirectory also returns an existing directory, so a directory that is already
			// there goes through the same checks and permission reset.
			var directoryInfo = Directory.CreateDirectory(path);
			if (directoryInfo.Attributes.HasFlag(FileAttributes.ReparsePoint)) {
				message = $"Directory \"{path}\" is a reparse point.";
				return false;
			}

			var directorySecurity = new DirectorySecurity();
			directorySecurity.SetAccessRuleProtection(true, false); // Disable inheritance and remove inherited rules
			// Every rule carries the container and object inherit flags, so it also applies to
			// subfolders and files created below.
			directorySecurity.AddAccessRule(new FileSystemAccessRule(
				new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
				FileSystemRights.FullControl,
				InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
				PropagationFlags.None,
				AccessControlType.Allow));
			directorySecurity.AddAccessRule(new FileSystemAccessRule(
				new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
				FileSystemRights.FullControl,
				InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
				PropagationFlags.None,
				AccessControlType.Allow));
			directorySecurity.AddAccessRule(new FileSystemAccessRule(
				new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
				FileSystemRights.ReadAndExecute,
				InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
				PropagationFlags.None,
				AccessControlType.Allow));
			directorySecurity.SetOwner(new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null));
			directoryInfo.SetAccessControl(directorySecurity);
			// Refresh re-reads the attributes after the permission change, so this second check
			// sees the directory's current state.
			directoryInfo.Refresh();
			if (directoryInfo.Attributes.HasFlag(FileAttributes.ReparsePoint)) {
				message = $"Directory \"{path}\" is a reparse point.";
				return false;
			}

			if (validateFilesForReparsePoint) {
				// Only the directory's direct entries are checked, not its deeper contents.
				foreach (string file in Directory.EnumerateFileSystemEntries(path)) {
					var fileAttributes = File.GetAttributes(file);
					if (fileAttributes.HasFlag(FileAttributes.ReparsePoint)) {
						message = $"Directory \"{path}\" contains a reparse point: \"{file}\".";
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Returns false if enumeration or any deletion throws; files after the failing one are
		/// then left in place.
		/// </summary>
		private bool CleanupServiceFiles(string directory, string fileSearchPattern, DateTime? olderThan = default) {
			var cleanupSucceed = true;
			try {
				foreach (var file in Directory.EnumerateFiles(directory, fileSearchPattern)) {
					var fileInfo = new FileInfo(file);

					if (olderThan is not null) {
						// Files last accessed at or after the cutoff are kept.
						if (fileInfo.LastAccessTime >= olderThan) {
							continue;
						}
					}

					fileInfo.Delete();
				}
			} catch {
				cleanupSucceed = false;
			}

			return cleanupSucceed;
		}
	}
}
