/*
 * Binds the summary information of the currently open MSI database to the editor view: each
 * property reads from MsiDatabaseManager.GetDatabase().SummaryInfo and writes straight back, so
 * the view model keeps no copy of its own. Getters fall back to null, 0 or "0" while no database
 * is open, and setters then do nothing. A write raises PropertyChanged and publishes
 * SummaryInfoModifiedEvent through the ApplicationEventManager. ImageType and
 * RequiresElevatedPrivileges are not stored fields but bit views over WordCount, so changes to any
 * of the three must keep the others' notifications in step. Event listeners re-read every binding
 * when the database is opened, closed, saved, cleaned, refreshed or transformed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Events;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;

namespace SelraTix.UI.SummaryInfo
{
    public class SummaryInformationViewModel : NotifyPropertyChangedSupport
    {
        /// <summary>
        /// Both commands call private handlers near the end of the class: one fills PackageCode
        /// with a new GUID, the other opens the language picker.
        /// </summary>
        public SummaryInformationViewModel()
        {
            GenerateGuidCommand = new CommandDelegate(GenerateGuidForPackageCode);
            SelectLanguageCommand = new CommandDelegate(SelectLanguage);
        }

        public ICommand GenerateGuidCommand { get; private set; }

        public ICommand SelectLanguageCommand { get; private set; }

        #region Properties

        #region Description

        public string Title
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.Title;
                }
                else
                {
                    return null;
                }
            }
            // Write-through pattern shared by the string and int setters below: with no database
            // open the value is dropped; otherwise it goes into SummaryInfo, the binding is
            // notified, and other listeners learn of the change through SummaryInfoModifiedEvent.
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.Title = value;
                    OnPropertyChanged("Title");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public string Subject
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.Subject;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.Subject = value;
                    OnPropertyChanged("Subject");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public string CreatingApp
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.CreatingApp;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.CreatingApp = value;
                    OnPropertyChanged("CreatingApp");
                    DependencyManager.Find<ApplicationEventManager>()
                        .PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public string Author
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.Author;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.Author = value;
                    OnPropertyChanged("Author");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public string Keywords
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.Keywords;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.Keywords = value;
                    OnPropertyChanged("Keywords");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public string Comments
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.Comments;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.Comments = value;
                    OnPropertyChanged("Comments");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public string PackageCode
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.PackageCode;
                }
                else
                {
                    return null;
                }
            }
            // GenerateGuidForPackageCode also assigns here, so a generated GUID takes the same
            // notification and event path as typed input.
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.PackageCode = value;
                    OnPropertyChanged("PackageCode");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public int Security
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.Security;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.Security = value;
                    OnPropertyChanged("Security");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public string LastSavedBy
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.LastSavedBy;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.LastSavedBy = value;
                    OnPropertyChanged("LastSavedBy");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        #endregion

        #region Template / Characters / Word Count / Platform / Schema

        /// <summary>
        /// Exposed as text so it can bind to the CodePage lookup codes; the getter formats the
        /// stored number and the setter converts the text back with ToShort.
        /// </summary>
        public string SummaryCodePage
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.SummaryCodePage.ToString();
                }
                else
                {
                    // Reports "0" rather than null while no database is open, matching the numeric
                    // form of the open case.
                    return "0";
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.SummaryCodePage = value.ToShort();

                    // Besides this field's own notification, a second notification with an empty
                    // name is queued on the UI thread, which WPF treats as every property having
                    // changed, so all fields are read again after the code page changes.
                    OnPropertyChanged("SummaryCodePage");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());

                    //Refresh all the values
                    PresentationExtensions.RunOnUIThreadAsync(() => OnPropertyChanged(string.Empty));
                }
            }
        }

        public int Schema
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.Schema;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.Schema = value;
                    OnPropertyChanged("Schema");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public int WordCount
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount = value;
                    // RequiresElevatedPrivileges and ImageType are both computed from WordCount
                    // bits, so their bindings are told to re-read as well.
                    OnPropertyChanged("WordCount");
                    OnPropertyChanged("RequiresElevatedPrivileges");
                    OnPropertyChanged("ImageType");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public int ImageType
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    // The ImageTypeSummaryInfo keys are tried from largest to smallest, and the
                    // first whose bits are all set in WordCount wins. With keys 4, 2 and 1 and a
                    // WordCount of 6, 4 is tried first and 6 & 4 == 4, so 4 is returned. A key of
                    // 0 matches any WordCount, because x & 0 == 0.
                    foreach (int imageType in (from x in ImageTypeSummaryInfo select x.Key).OrderByDescending(x => x).Select(x => x).ToList())
                    {
                        if ((MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount & imageType) == imageType)
                        {
                            return imageType;
                        }
                    }
                    // Reached only when no key has all of its bits present in WordCount.
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    // Replaces the image type part of WordCount by arithmetic: the currently
                    // decoded ImageType is subtracted, the result is clamped at 0, and the new
                    // value is added. From WordCount 6 with ImageType 4 and a new value of 1: 6 -
                    // 4 = 2, then 2 + 1 = 3.
                    int wordCount = MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount;
                    wordCount -= ImageType;
                    wordCount = wordCount >= 0 ? wordCount : 0;

                    wordCount += value;
                    MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount = wordCount;

                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public string Platform
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.Platform;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.Platform = value;
                    OnPropertyChanged("Platform");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        #endregion

        #region Language / Appmode

        /// <summary>
        /// Holds the language codes as one comma-separated string, the form that SelectLanguage
        /// both parses and builds.
        /// </summary>
        public string SummaryLanguage
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    return MsiDatabaseManager.GetDatabase().SummaryInfo.Language;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.Language = value;
                    OnPropertyChanged("SummaryLanguage");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public bool RequiresElevatedPrivileges
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabase msiDatabase = MsiDatabaseManager.GetDatabase();

                    if (msiDatabase == null)//If the object is not yet initialized, return by default Required elevated privileges
                    {
                        return true;
                    }

                    // Returns true when the ApplicationRequiresUserAdminPrivileges bit is clear in
                    // WordCount and false when it is set.
                    return (msiDatabase.SummaryInfo.WordCount & (int)SecuritySummaryInfoOptions.ApplicationRequiresUserAdminPrivileges) != (int)SecuritySummaryInfoOptions.ApplicationRequiresUserAdminPrivileges;
                }
                else
                {
                    // With no database open the getter answers false, whereas the null-database
                    // branch above answers true.
                    return false;
                }
            }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    // True subtracts the flag's value from WordCount, clamped at 0, and false adds
                    // it; both directions match the getter, which reports true when the bit is
                    // clear.
                    if (value)
                    {
                        int wordCount = MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount;
                        wordCount -= (int)SecuritySummaryInfoOptions.ApplicationRequiresUserAdminPrivileges;
                        wordCount = wordCount >= 0 ? wordCount : 0;

                        MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount = wordCount;
                    }
                    else
                    {
                        MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount = MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount + (int)SecuritySummaryInfoOptions.ApplicationRequiresUserAdminPrivileges;
                    }
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        #endregion

        #region Lookups

        /// <summary>
        /// Lookup tables the view binds to, passed through from MsiDatabaseConstants and
        /// AppConfigManager; none of them depend on whether a database is open.
        /// </summary>
        public IDictionary<int, string> SecuritySummaryInfo => MsiDatabaseConstants.SecuritySummaryInfo;

        public IDictionary<int, string> ImageTypeSummaryInfo => MsiDatabaseConstants.ImageTypeSummaryInfo;

        public IReadOnlyDictionary<string, string> PlatformSummaryInfo => MsiDatabaseConstants.PlatformSummaryInfo;

        public IList<int> SchemaSummaryInfo => MsiDatabaseConstants.SchemaSummaryInfo;

        /// <summary>
        /// Calls AppConfigManager.GetLookupValues on every access, including each lookup inside the
        /// loops of SelectLanguage.
        /// </summary>
        public IEnumerable<LookupValue> AvailableLanguages => AppConfigManager.GetLookupValues("LanguageCodes");

        /// <summary>
        /// Keeps only code pages whose numeric code is at most short.MaxValue (32767), in line with
        /// the ToShort conversion in the SummaryCodePage setter.
        /// </summary>
        public IEnumerable<LookupValue> AvailableCodepages => AppConfigManager.GetLookupValues("CodePage").Where(lookup => lookup.Code.ToInt() <= short.MaxValue).ToList();

        public IDictionary<bool, string> RequiresElevatedPrivilegesOptions => MsiDatabaseConstants.RequiresElevatedPrivilegesOptionsSummaryInfo;

        #endregion

        #region bool isDisabled

        public bool IsDisabledWithMST
        {
            get
            {
                // Read without the IsDatabaseOpened check, so the null-conditional below handles
                // the case of no database.
                var msiDatabase = (MsiDatabaseManager.GetDatabase());

                // True when no database is loaded or the loaded one is not a transform; false only
                // when IsTransform is true.
                return !(msiDatabase?.IsTransform == true);
            }
        }

        #endregion

        #endregion

        private void GenerateGuidForPackageCode()
        {
            // Assigns through the PackageCode property rather than SummaryInfo, so the setter's
            // open-database check, notification and event still apply.
            PackageCode = MsiDatabaseUtils.GenerateGuid();
        }

        [EventListener(Event = typeof(TransformCreatedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TransformAppliedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(DatabaseClosedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TransformRemovedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(DatabaseClosedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(DatabaseSavedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(DatabaseCleanedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(DatabaseRefreshedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TemplateAppliedEvent), Priority = int.MinValue)]
        private void RefreshView()
        {
            // A null property name makes WPF re-read every binding on this view model, needed
            // because all values come from the database that these events replace or change.
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Registered with a priority one above the RefreshView listeners; it wraps the same
        /// refresh in progress reporting.
        /// </summary>
        [EventListener(Event = typeof(DatabaseOpenedEvent), Priority = int.MinValue + 1)]
        private void OnDatabaseOpenend(DatabaseOpenedEvent appEvent)
        {
            // Progress calls are skipped when the event carries no ProgressCallback.
            appEvent.ProgressCallback?.SetMessage("Loading Summary Information Editor");
            RefreshView();
            appEvent.ProgressCallback?.AddProcessed();
        }

        #region View Methods

        /// <summary>
        /// Round-trips SummaryLanguage through a multi-selection dialog: the stored codes are
        /// matched to display values to pre-select rows, and on confirmation the selected titles
        /// are mapped back to codes.
        /// </summary>
        private void SelectLanguage()
        {
            // Rows are ordered by numeric language code but identified only by display value, so
            // codes and rows are matched through DisplayValue in both directions.
            List<MultiSelectionWindowItem> items = (from x in (AvailableLanguages.OrderBy(x => x.Code.ToInt()))
                                                    select new MultiSelectionWindowItem(x.DisplayValue)).ToList();

            // Splitting an empty SummaryLanguage, or one with doubled commas, yields empty pieces,
            // which the check below skips.
            foreach (string currentLanguage in this.SummaryLanguage.Split(','))
            {
                if (!string.IsNullOrEmpty(currentLanguage))
                {
                    // Stored codes missing from the LanguageCodes lookup are skipped; a found
                    // display value must match a list item, since that FirstOrDefault result is
                    // used without a null check.
                    string languageCodeDisplayValue = AvailableLanguages.Where(x => x.Code == currentLanguage).FirstOrDefault()?.DisplayValue;

                    if (languageCodeDisplayValue != null)
                        items.Where(x => x.Title == languageCodeDisplayValue).FirstOrDefault().Selected = true;

                }
            }
            
            // Extended selection mode allows several languages to be picked at once.
            var viewModel = new MultiSelectionViewModel("Summary information language", "Languages", items, System.Windows.Controls.DataGridSelectionMode.Extended);

            // Built with a leading comma before every code and trimmed once the loop ends.
            string selectedValue = string.Empty;

            // The window is created for this view model before ShowModalWindow, and IsConfirmed is
            // checked right after ShowModalWindow returns.
            WindowManager.CreateWindow<MultiSelectionWindow>(viewModel, true);

            viewModel.ShowModalWindow();
            // A cancelled dialog leaves SummaryLanguage unchanged and publishes nothing.
            if (viewModel.IsConfirmed)
            {
                foreach (MultiSelectionWindowItem item in viewModel.Items.Where(x => x.Selected).ToList())
                {
                    string selectedCode = AvailableLanguages.Where(x => x.DisplayValue == item.Title).FirstOrDefault().Code;
                    // Codes follow the order of the dialog's Items. Selecting codes 1033 and 1031
                    // builds ",1033,1031", which Substring(1) stores as "1033,1031".
                    selectedValue = selectedValue + "," + selectedCode;
                }
                if(selectedValue.Length > 0)
                {

                    SummaryLanguage = selectedValue.Substring(1);
                }
                else
                {
                    // With no row selected the language becomes an empty string, which still
                    // passes through the setter and publishes SummaryInfoModifiedEvent.
                    SummaryLanguage = string.Empty;
                }

            }
        }

        #endregion

    }
}
