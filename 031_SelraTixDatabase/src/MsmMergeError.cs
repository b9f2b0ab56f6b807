/*
 * Turns an error from the merge-module engine (IMsmError) into two strings. One is a readable
 * category looked up from the error's type; the other is a multi-line description of the database
 * and module tables, keys and language involved. Both are computed once in the constructor and
 * exposed as read-only properties.
 */
using SelraTix.Commons;
using MsmMergeTypeLib;
using System;
using System.Collections.Generic;

namespace SelraTix.Database
{
    public class MsmMergeError
    {
        internal MsmMergeError(IMsmError error)
        {
            // The category text comes from the static table below, and both language error kinds
            // map to the same "Unsupported Language" text.
            Type = MsmMergeErrorTypes[error.Type];
            Description = InitErrorDescription(error);
        }

        public string Type { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// Builds five lines joined by Environment.NewLine, with each key followed by a space, e.g.
        /// "Database Table: File", "Database Keys: a b ", "Module Table: …", "Module Keys: …",
        /// "Language: 1033". A null or empty key collection leaves that line with only its label.
        /// </summary>
        private string InitErrorDescription(IMsmError error)
        {
            var returnString = string.Empty;
            returnString += "Database Table: " + error.DatabaseTable + Environment.NewLine;
            returnString += "Database Keys: ";
            if (error.DatabaseKeys != null && error.DatabaseKeys.Count > 0)
                foreach (var m in error.DatabaseKeys)
                {
                    returnString += m + " ";
                }
            returnString += Environment.NewLine;

            returnString += "Module Table: " + error.ModuleTable + Environment.NewLine;
            returnString += "Module Keys: ";
            if (error.ModuleKeys != null && error.ModuleKeys.Count > 0)
                foreach (var m in error.ModuleKeys)
                {
                    returnString += m + " ";
                }
            returnString += Environment.NewLine;
            returnString += "Language: " + error.Language;

            return returnString;
        }

        /// <summary>
        /// Maps each msmErrorType to a display name; the constructor reads it through the indexer.
        /// </summary>
        static readonly IDictionary<msmErrorType, string> MsmMergeErrorTypes = new SafeKeyAccessDictionary<msmErrorType, string>()
        {
            [msmErrorType.msmErrorLanguageUnsupported] = "Unsupported Language",
            [msmErrorType.msmErrorLanguageFailed] = "Unsupported Language",
            [msmErrorType.msmErrorExclusion] = "Exclusion",
            [msmErrorType.msmErrorTableMerge] = "Merge Conflict",
            [msmErrorType.msmErrorResequenceMerge] = "Resequence Merge Failure",
            [msmErrorType.msmErrorFileCreate] = "File Creation Failure",
            [msmErrorType.msmErrorDirCreate] = "Directory Creation Failure",
            [msmErrorType.msmErrorFeatureRequired] = "Feature Required",
            [msmErrorType.msmErrorBadNullSubstitution] = "Bad Null Substitution",
            [msmErrorType.msmErrorBadSubstitutionType] = "Bad Substitution Type",
            [msmErrorType.msmErrorMissingConfigItem] = "Missing Config Item",
            [msmErrorType.msmErrorBadNullResponse] = "Bad Null Response",
            [msmErrorType.msmErrorDataRequestFailed] = "Data Request Failed",
            [msmErrorType.msmErrorPlatformMismatch] = "Platform Mismatch"
        };
    }
}
