using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.AppDeployToolkit;

namespace MasterWrapper.UI.Helpers;

/// <summary>
/// Helpers for text that goes into the toolkit script.
/// </summary>
internal static class PSADTHelpers
{
    /// <summary>
    /// Windows folders and the toolkit variables that stand for them, longest path first, so that
    /// "Program Files (x86)" is not taken for "Program Files". The folders of this machine come first;
    /// the standard locations follow for paths copied from another machine.
    /// </summary>
    private static readonly (string Path, string Variable)[] PathVariables = BuildPathVariables();

    /// <summary>
    /// Replaces a known Windows folder at the start of the text or of a quoted or spaced-out path in
    /// it with its toolkit variable: "C:\Program Files\App\uninstall.exe" becomes
    /// "$envProgramFiles\App\uninstall.exe". The match ignores case and must end at a separator.
    /// </summary>
    public static string? ReplacePathVariables(this string? text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        foreach (var (path, variable) in PathVariables)
        {
            var index = 0;
            while ((index = text.IndexOf(path, index, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                var end = index + path.Length;
                var startsPath = index == 0 || text[index - 1] is ' ' or '"' or '\'' or '=' or ',';
                var endsFolder = end == text.Length || text[end] is '\\' or '"' or '\'' or ' ' or ',' or ';';
                if (startsPath && endsFolder)
                {
                    text = text[..index] + variable + text[end..];
                    index += variable.Length;
                }
                else
                {
                    index = end;
                }
            }
        }

        return text;
    }

    /// <summary>
    /// Puts the text between the given quotes (see ScriptUtils.EncloseString).
    /// </summary>
    public static string? EncloseString(this string? text, string quotes) => ScriptUtils.EncloseString(text, quotes);

    private static (string Path, string Variable)[] BuildPathVariables()
    {
        var folders = new List<(string Path, string Variable)>
        {
            (Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), "$envCommonProgramFilesX86"),
            (Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "$envCommonProgramFiles"),
            (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "$envProgramFilesX86"),
            (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "$envProgramFiles"),
            (Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "$envProgramData"),
            (Environment.GetFolderPath(Environment.SpecialFolder.Windows), "$envWinDir"),
            (@"C:\Program Files (x86)\Common Files", "$envCommonProgramFilesX86"),
            (@"C:\Program Files\Common Files", "$envCommonProgramFiles"),
            (@"C:\Program Files (x86)", "$envProgramFilesX86"),
            (@"C:\Program Files", "$envProgramFiles"),
            (@"C:\ProgramData", "$envProgramData"),
            (@"C:\Windows", "$envWinDir"),
        };

        return folders
            .Where(folder => folder.Path.Length > 3)
            .DistinctBy(folder => folder.Path, StringComparer.OrdinalIgnoreCase)
            .OrderByDescending(folder => folder.Path.Length)
            .ToArray();
    }
}
