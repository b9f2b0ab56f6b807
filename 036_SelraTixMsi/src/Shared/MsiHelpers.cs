using System;

namespace SelraTix.Msi.Shared
{
    /// <summary>
    /// A class that provides helpers for MSI operations.
    /// </summary>
    public static class MsiHelpers
    {
        /// <summary>
        /// Gets the target name out of the specified file name and language pairs.
        /// </summary>
        /// <example>
        /// Each resource item follows this format [ShortName]|[LongName].[Language] and are seperated by ':' if there are multiple resources.
        /// For a single file resource it would look like the following.
        ///     yes.exe.en-US
        ///     yes|yes.exe.en-US
        /// For a multiple file resources it would look like the following.
        ///     yes.exe.en-US:yes.pdb.en-US
        ///     yes|yes.exe.en-US:yes|yes.pdb.en-US
        /// </example>
        /// <param name="fileName">The full file name including a pair of [ShortName] and [LongName].[Language] that is seperated with '|'.</param>
        /// <param name="useShortNames">Indicates that the target name is the ShortName instead of the LongName.</param>
        /// <returns>Returns the target name out of the specified file name</returns>
        public static string GetTargetName(string fileName, bool useShortNames = false)
        {
            // Returns null for null or empty input, not an empty string.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            // Split the resources, which are separated by ':', into at most three parts
            string[] resourceInfo = fileName.Split(new char[] { ':' }, 3);

            // The split limit of 3 is only used to detect that two or more ':' separators exist.
            if (resourceInfo.Length == 3)
            {
                // With three or more parts, split by both ':' and '|' and pair the pieces up again
                resourceInfo = fileName.Split(new char[] { ':', '|' }, 4);

                // Four pieces means the input was "short:short2|long..." style packing. The short
                // parts are at indexes 0 and 1 and the long parts at 2 and 3, so they are paired
                // back up as short|long.
                if (resourceInfo.Length == 4)
                {
                    resourceInfo = new[] { $"{resourceInfo[0]}|{resourceInfo[2]}", $"{resourceInfo[1]}|{resourceInfo[3]}" };
                }
                else
                {
                    // Fewer than four pieces reuses piece 1 in both pairs. Only the first pair is
                    // read below.
                    resourceInfo = new[] { $"{resourceInfo[0]}|{resourceInfo[1]}", $"{resourceInfo[1]}|{resourceInfo[2]}" };
                }
            }

            // Get the first resource { [ShortName]|[LongName].[Language] }
            string resource = resourceInfo[0];

            // Split resource into: { [ShortName], [LongName].[Language] } and pick either index 0 or 1 depending on if it's a short or longname path
            var names = resource.Split(new[] { '|' }, 2);
            // A resource without '|' is returned unchanged whatever useShortNames is. For example,
            // "yes.exe.en-US" is returned as is.
            if (names.Length == 2)
            {
                resource = useShortNames ? names[0] : names[1];
            }

            return resource;
        }
    }
}
