using System;

namespace SelraTix.Msi.UI
{
	/// <summary>
	/// What the installer window shows about the app; the links are null when there is none to show.
	/// </summary>
	public class AppInfo
	{
		public string? Name { get; set; }

		public string? Publisher { get; set; }

		public Uri? PublisherUrl { get; set; }

		public string? Version { get; set; }

		public Uri? VersionUrl { get; set; }

		public Uri? TncUrl { get; set; }

		public string? Description { get; set; }

		/// <summary>
		/// The contents of an .ico file.
		/// </summary>
		public byte[] Logo { get; set; } = Array.Empty<byte>();
	}
}
