/*
 * Exposes an MSI database's summary information as read/write properties. Each property goes
 * through the SummaryInfo of the owning database's WritableDatabase, except the database code
 * page, which goes to the database object itself. Every setter stores the value and then calls
 * DatabaseModified on the owner, so each change is reported as it is made. Template is handled as
 * two parts split on ';', a platform and a language list. When the language list is written, it is
 * reordered so the Property table's ProductLanguage comes first.
 */
using System;
using System.Linq;

namespace SelraTix.Database
{
    public class MsiSummaryInfo
    {
        /// <summary>
        /// The owning database. Every property reads and writes through it on each access, so this
        /// class holds no values of its own.
        /// </summary>
        readonly MsiDatabase _msiDatabase;

        /// <summary>
        /// Internal, so instances come only from code in this assembly that already holds the
        /// MsiDatabase.
        /// </summary>
        internal MsiSummaryInfo(MsiDatabase msiDatabase)
        {
            _msiDatabase = msiDatabase;
        }

        public string Title
        {
            get { return _msiDatabase.WritableDatabase.SummaryInfo.Title; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.Title = value;
                // Called after the store so the owner learns of the change; every setter below
                // does the same.
                _msiDatabase.DatabaseModified();
            }
        }

        public DateTime LastSaveTime
        {
            get { return _msiDatabase.WritableDatabase.SummaryInfo.LastSaveTime; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.LastSaveTime = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public DateTime CreateTime
        {
            get { return _msiDatabase.WritableDatabase.SummaryInfo.CreateTime; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.CreateTime = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public string CreatingApp
        {
            get { return _msiDatabase.WritableDatabase.SummaryInfo.CreatingApp; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.CreatingApp = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public string Subject
        {
            get { return _msiDatabase.WritableDatabase.SummaryInfo.Subject; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.Subject = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public string Author
        {
            get { return _msiDatabase.WritableDatabase.SummaryInfo.Author; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.Author = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public string Keywords
        {
            get { return _msiDatabase.WritableDatabase.SummaryInfo.Keywords; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.Keywords = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public string Comments
        {
            get { return _msiDatabase.WritableDatabase.SummaryInfo.Comments; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.Comments = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public string PackageCode
        {
            // The package code is kept in the summary stream's RevisionNumber field, so this
            // property reads and writes that field rather than one with its own name.
            get { return _msiDatabase.WritableDatabase.SummaryInfo.RevisionNumber; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.RevisionNumber = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public int Security
        {
            get { return _msiDatabase.WritableDatabase.SummaryInfo.Security; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.Security = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public short SummaryCodePage
        {
            // This is the code page of the summary information stream itself. DatabaseCodepage
            // below is separate and goes to the database object, not to SummaryInfo.
            get { return _msiDatabase.WritableDatabase.SummaryInfo.CodePage; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.CodePage = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public int DatabaseCodepage
        {
            get { return _msiDatabase.DatabaseCodePage; }
            set
            {
                _msiDatabase.DatabaseCodePage = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public string LastSavedBy
        {
            get { return _msiDatabase.WritableDatabase.SummaryInfo.LastSavedBy; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.LastSavedBy = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public int Schema
        {
            // Schema is stored in the summary information's PageCount field.
            get { return _msiDatabase.WritableDatabase.SummaryInfo.PageCount; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.PageCount = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public int WordCount
        {
            get { return _msiDatabase.WritableDatabase.SummaryInfo.WordCount; }
            set
            {
                _msiDatabase.WritableDatabase.SummaryInfo.WordCount = value;
                _msiDatabase.DatabaseModified();
            }
        }

        public string Platform
        {
            get
            {
                // Template holds the platform and the languages separated by ';'; "Intel;1033"
                // splits into ["Intel","1033"] and returns "Intel". String.Split always returns at
                // least one element, so the first part is returned even when there is no ';'.
                var splitTemplate = _msiDatabase.WritableDatabase.SummaryInfo.Template.Split(';');
                return splitTemplate.Length != 0 ? splitTemplate[0] : null;
            }
            set
            {
                var splitTemplate = _msiDatabase.WritableDatabase.SummaryInfo.Template.Split(';');
                // Rebuilds Template from the new platform plus the existing language part, so
                // setting "x64" on "Intel;1033" gives "x64;1033". Parts after the second are
                // dropped, and with no language part the result ends in a bare ';'.
                _msiDatabase.WritableDatabase.SummaryInfo.Template = value + ';' +
                    (splitTemplate.Length > 1 ? splitTemplate[1] : string.Empty);
                _msiDatabase.DatabaseModified();
            }
        }

        public string Language
        {
            get
            {
                var splitTemplate = _msiDatabase.WritableDatabase.SummaryInfo.Template.Split(';');
                // Returns null when Template has no ';', as with "Intel"; for "Intel;1031,1033" it
                // returns "1031,1033".
                return splitTemplate.Length > 1 ? splitTemplate[1] : null;
            }
            set
            {
                var splitTemplate = _msiDatabase.WritableDatabase.SummaryInfo.Template.Split(';');
                // Keeps the existing platform part and appends the reordered list, so writing
                // "1031,1033" to "Intel;1031" with ProductLanguage "1033" yields
                // "Intel;1033,1031".
                _msiDatabase.WritableDatabase.SummaryInfo.Template = (splitTemplate.Length != 0 ? splitTemplate[0] : string.Empty) + ';' + FixLanguageOrder(value);
                _msiDatabase.DatabaseModified();
            }
        }

        /// <summary>
        /// Takes the acceptable languages supplied by a user (spanish-peru,english-us,etc.) in the wrong order and tries to put the primary language first
        /// This is imperative since if the installer can not find a matching language it will fail to install.
        /// </summary>
        /// <param name="value">An acceptable language list</param>
        /// <returns>An acceptable language list with the primary language first</returns>
        private string FixLanguageOrder(string value)
        {
            // A null or empty value, a missing Property table or a missing ProductLanguage all
            // return the input unchanged, with no trimming or reordering.
            if (string.IsNullOrEmpty(value))
                return value;

            var propertyTable = _msiDatabase.FindTable("Property");

            if (propertyTable == null)
                return value;

            // The null-conditional yields null when no ProductLanguage row is found, which leads
            // to the early return below.
            var productLanguage = propertyTable.FindRows().Where("Property", "ProductLanguage").GetSingleResult()?["Value"].ValueAsString();

            if (string.IsNullOrEmpty(productLanguage))
                return value;

            // The list is split on commas, empty entries are dropped and each entry is trimmed.
            // Ordering by the boolean puts exact matches (false) first, and because OrderBy is
            // stable the other entries keep their order. Example: " 1031, 1033,,3082" with
            // ProductLanguage "1033" gives "1033,1031,3082".
            var sortedLanguages = value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(lang => lang.Trim()).OrderBy(x => x != productLanguage);
            return string.Join(",", sortedLanguages);
        }
    }


}
