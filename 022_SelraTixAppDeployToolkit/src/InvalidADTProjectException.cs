/*
 * Exception whose message is chosen at construction: a fixed text rejecting V3 compatibility
 * packages when hybridTemplate is set, otherwise a text naming the searched directory.
 */
using System;

namespace SelraTix.AppDeployToolkit;

public class InvalidADTProjectException(string path, bool hybridTemplate = false)
    : Exception(CreateMessage(path, hybridTemplate))
{
    private static string CreateMessage(string path, bool hybridTemplate)
    {
        if (hybridTemplate)
        {
            return $"V3 compatibility packages are not supported by Master Wrapper. Please choose a native V3 or V4 package to be opened.";
        }

        return $"Could not locate PSADT project files inside directory - {path}.";
    }
}
