/*
 * Picks the single registered installer command builder whose supported extension matches the
 * file's extension, ignoring case. Zero matches and several matches both raise
 * NotSupportedException, so each extension must have exactly one builder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MasterWrapper.Services;

internal class ExecuteInstallerCommandBuilderLocator
{
	private readonly IEnumerable<IExecuteInstallerCommandBuilder> _builders;

	public ExecuteInstallerCommandBuilderLocator(IEnumerable<IExecuteInstallerCommandBuilder> builders)
	{
		_builders = builders;
	}

	public IExecuteInstallerCommandBuilder FindBuilder(string filePath)
	{
		var fileExtension = Path.GetExtension(filePath);
		// Only the last extension counts, including its dot. For example, "Setup.MSI" gives
		// ".MSI", which matches ".msi". A path with no extension yields an empty string and
		// matches nothing.
		var builders = _builders.Where(service => string.Equals(fileExtension, service.SupportedFileExtension(), StringComparison.OrdinalIgnoreCase)).ToList();
		switch (builders.Count)
		{
			case > 1:
				throw new NotSupportedException($"There is more than one execute install script builder configured for file path: {filePath}");
			case 0:
				throw new NotSupportedException($"Execute install script builder not configured for file path: {filePath}");
			default:
				return builders.First();
		}
	}
}
