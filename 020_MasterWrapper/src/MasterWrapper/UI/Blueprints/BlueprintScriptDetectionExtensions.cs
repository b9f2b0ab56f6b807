/*
 * Decodes a script detection's Base64 script text as UTF-8 for display, returning null when the
 * text is blank or not valid Base64.
 */
using System;
using System.Text;
using SelraTix.Blueprints.Api.Models;

namespace MasterWrapper.UI.Blueprints
{
    internal static class BlueprintScriptDetectionExtensions
    {
        public static string? GetDecodedScript(this ScriptDetection detection)
        {
            // Only a null detection throws; bad script content gives null.
            ArgumentNullException.ThrowIfNull(detection);

            if (string.IsNullOrWhiteSpace(detection.Script))
            {
                return null;
            }

            try
            {
                byte[] data = Convert.FromBase64String(detection.Script);

                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
