/*
 * Contract that parses formatted text to a string and finds the data rows it refers to.
 */
using SelraTix.Database;
using System.Collections.Generic;

namespace SelraTix.Services
{
	public interface IFormattedTypeParsingService
	{
		string Parse(string formattedText);
		IEnumerable<MsiDataRow> FindRows(string formattedText);
	}
}
