using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MasterWrapper.Snippets;

/// <summary>
/// Moves the PowerShell actions of older versions (one .ps1 file each under
/// %AppData%\SelraTix\PSADT Actions) into the user's snippets file, named after the file. It runs
/// once: an existing user snippets file means there is nothing to migrate.
/// </summary>
internal class SnippetsMigration
{
    private readonly string _userDataDirectory;

    public SnippetsMigration(string userDataDirectory)
    {
        _userDataDirectory = userDataDirectory;
    }

    public static string LegacyActionsDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SelraTix", "PSADT Actions");

    public string UserSnippetsFile => Path.Combine(_userDataDirectory, "Snippets", "user.snippets.json");

    public Task Migrate()
    {
        return Task.Run(() =>
        {
            if (File.Exists(UserSnippetsFile) || !Directory.Exists(LegacyActionsDirectory))
            {
                return;
            }

            var snippets = Directory.EnumerateFiles(LegacyActionsDirectory, "*.ps1")
                .ToDictionary(
                    file => Path.GetFileNameWithoutExtension(file),
                    file => new Snippet
                    {
                        Prefix = [Path.GetFileNameWithoutExtension(file)],
                        Description = [Path.GetFileNameWithoutExtension(file)],
                        Body = File.ReadAllLines(file),
                    },
                    StringComparer.OrdinalIgnoreCase);
            if (snippets.Count > 0)
            {
                SnippetsManager.Write(UserSnippetsFile, snippets);
            }
        });
    }
}
