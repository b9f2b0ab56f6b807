#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace SelraTix.Database.Exceptions
{
    #region Exception

    /// <summary>
    /// The custom <see cref="Exception"/> class for the <see cref="SelraTix.Database.Exceptions.CabBuildFilesNotFoundException"/>.
    /// </summary>
    public class CabBuildFilesNotFoundException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CabBuildFilesNotFoundException"/> class with
        /// the files that were not found.
        /// </summary>
        /// <param name="missingFiles">collection of file names of the missing files</param>
        public CabBuildFilesNotFoundException(ICollection<string> missingFiles)
        {
            // The collection is stored as given, not copied.
            MissingFiles = missingFiles;
        }

        #endregion

        /// <summary>
        /// Names of the files that were not found.
        /// </summary>
        public ICollection<string> MissingFiles { get;private set; }

    }

    #endregion
}
