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
