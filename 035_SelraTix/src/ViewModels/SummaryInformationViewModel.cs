/*
 * Exposes the summary information stream of the currently open database to the UI as bindable
 * properties, with no local copy. Every read goes to MsiDatabaseManager's database at that moment,
 * and every write is pushed straight into its SummaryInfo, followed by a change notification and a
 * SummaryInfoModifiedEvent. ImageType and RequiresElevatedPrivileges are views over bits of
 * WordCount, so edits to any of the three change the others. Database and transform events trigger
 * a full refresh, and SelectLanguage edits the comma-separated language list through a modal
 * multi-selection window.
 */
using System;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Database.Config;
using SelraTix.Events;
using SelraTix.Presentation;
using SelraTix.Views;

namespace SelraTix.ViewModels
{
    public class SummaryInformationViewModel : NotifyPropertyChangedSupport
    {
        public SummaryInformationViewModel()
        {
            this.GenerateGuidCommand = new CommandDelegate(GenerateGuidForPackageCode);
            this.SelectLanguageCommand = new CommandDelegate(SelectLanguage);
        }

        public System.Windows.Input.ICommand GenerateGuidCommand { get; private set; }

        public System.Windows.Input.ICommand SelectLanguageCommand { get; private set; }

        /// <summary>
        /// Goes through the PackageCode setter, so the new GUID raises a change and publishes the
        /// modified event like a manual edit; with no database open the value is dropped.
        /// </summary>
        public void GenerateGuidForPackageCode()
        {
            this.PackageCode = MsiDatabaseUtils.GenerateGuid();
        }

        /// <summary>
        /// Listed for each database and transform event so that bindings re-read everything after
        /// the underlying database changes.
        /// </summary>
        [EventListener(Event = typeof (TransformCreatedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof (TransformAppliedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof (DatabaseClosedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof (TransformRemovedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof (DatabaseClosedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof (DatabaseSavedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof (DatabaseCleanedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof (DatabaseRefreshedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof (TemplateAppliedEvent), Priority = int.MinValue)]
        public void RefreshView()
        {
            // Null as the property name is the INotifyPropertyChanged convention for "all
            // properties changed".
            OnPropertyChanged(null);
        }

        [EventListener(Event = typeof (DatabaseOpenedEvent), Priority = int.MinValue + 1)]
        private void OnDatabaseOpenend(DatabaseOpenedEvent appEvent)
        {
            // The progress callback may be absent; when present, the message is set before the
            // refresh and the step is counted as processed after it.
            appEvent.ProgressCallback?.SetMessage("Loading Summary Information Editor");
            RefreshView();
            appEvent.ProgressCallback?.AddProcessed();
        }

        /// <summary>
        /// Every plain summary property below has this shape: the getter returns null, or 0 for
        /// numbers, while no database is open, and the setter silently ignores the value then.
        /// Otherwise the setter writes through to SummaryInfo, raises its own change and publishes
        /// SummaryInfoModifiedEvent so other listeners learn of the edit.
        /// </summary>
        public string Title
        {
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.Title : null; }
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
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.Subject : null; }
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
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.CreatingApp : null; }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.CreatingApp = value;
                    OnPropertyChanged("CreatingApp");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public string Author
        {
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.Author : null; }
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
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.Keywords : null; }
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
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.Comments : null; }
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
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.PackageCode : null; }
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

        /// <summary>
        /// Numeric fields return 0 rather than null when no database is open, so bound controls
        /// always receive a value of the declared type.
        /// </summary>
        public int Security
        {
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.Security : 0; }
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
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.LastSavedBy : null; }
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

        public short SummaryCodePage
        {
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.SummaryCodePage : (short) 0; }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.SummaryCodePage = value;
                    OnPropertyChanged("SummaryCodePage");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public int Schema
        {
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.Schema : 0; }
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

        /// <summary>
        /// ImageType and RequiresElevatedPrivileges are computed from WordCount, so their changes
        /// are raised here too.
        /// </summary>
        public int WordCount
        {
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount : 0; }
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount = value;
                    OnPropertyChanged("WordCount");
                    OnPropertyChanged("RequiresElevatedPrivileges");
                    OnPropertyChanged("ImageType");
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        /// <summary>
        /// Returns the largest ImageTypeSummaryInfo key whose bits are all set in WordCount. With
        /// keys 1 and 2 and WordCount 9, key 2 is tried first (9 &amp; 2 = 0, no match), then key 1
        /// matches, giving 1. If a key of 0 exists it matches any WordCount, so it acts as the
        /// fallback; without a match the result is 0.
        /// </summary>
        public int ImageType
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                    foreach (var item in ImageTypeSummaryInfo.Select(x => x.Key).OrderByDescending(x => x).Select(x => x).ToList())
                        if ((MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount & (item)) == (item))
                            return item;

                return 0;
            }
            // Removes the current image type from WordCount and adds the new one while keeping the
            // other bits. With keys 1 and 2 and WordCount 9: the current type is 1, 9 - 1 = 8, and
            // setting 2 stores 10.
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    var currentWordCount = MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount;
                    currentWordCount -= this.ImageType;
                    // Keeps the count from going negative before the new value is added.
                    currentWordCount = currentWordCount >= 0 ? currentWordCount : 0;
                    currentWordCount += value;
                    MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount = currentWordCount;
                    // Only the modified event is published here; no property change is raised by
                    // this setter.
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        public string Platform
        {
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.Platform : null; }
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

        public string SummaryLanguage
        {
            get { return MsiDatabaseManager.IsDatabaseOpened() ? MsiDatabaseManager.GetDatabase().SummaryInfo.Language : null; }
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

        /// <summary>
        /// True when bit 8 of WordCount is clear, and false when it is set. With no database open
        /// the result is false, while an open state with a null database gives true.
        /// </summary>
        public bool RequiresElevatedPrivileges
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    var db = MsiDatabaseManager.GetDatabase();
                    if (db == null)
                        return true;
                    return !((db.SummaryInfo.WordCount & 8) == 8);
                }
                return false;
            }
            // Clears or sets bit 8 by subtraction and addition, relying on the bit currently being
            // in the opposite state. With WordCount 10, passing true stores 2; with WordCount 2,
            // passing false stores 10.
            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    if (value)
                    {
                        var currentWordCount = MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount;
                        currentWordCount -= 8;
                        // A WordCount below 8 would otherwise turn negative; it is stored as 0
                        // instead.
                        currentWordCount = currentWordCount >= 0 ? currentWordCount : 0;
                        MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount = currentWordCount;
                    }
                    else
                        MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount = MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount + 8;
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new SummaryInfoModifiedEvent());
                }
            }
        }

        /// <summary>
        /// These lists come straight from MsiDatabaseConstants and supply the choices for the
        /// matching properties.
        /// </summary>
        public IDictionary<int, string> SecuritySummaryInfo => MsiDatabaseConstants.SecuritySummaryInfo;
        public IDictionary<int, string> ImageTypeSummaryInfo => MsiDatabaseConstants.ImageTypeSummaryInfo;
        public IList<string> PlatformSummaryInfo => MsiDatabaseConstants.PlatformSmummaryInfo;
        public IList<int> SchemaSummaryInfo => MsiDatabaseConstants.SchemaSummaryInfo;
        /// <summary>
        /// Read from application configuration on each access; SelectLanguage evaluates it several
        /// times, once per lookup.
        /// </summary>
        public IEnumerable<LookupValue> AvailableLanguages => AppConfigManager.GetLookupValues("LanguageCodes");
        public IEnumerable<LookupValue> AvailableCodepages => AppConfigManager.GetLookupValues("CodePage");

        /// <summary>
        /// Lets the user pick languages in a modal window and stores the chosen codes as a
        /// comma-separated SummaryLanguage. Items are matched between codes and the window by
        /// display value, so two languages with the same display value cannot be told apart.
        /// </summary>
        private void SelectLanguage()
        {
            var items = AvailableLanguages.OrderBy(x=>x.Code.ToInt()).Select(x=> new MultiSelectionWindowItem(x.DisplayValue)).ToList();
            // Pre-selects the entries already in SummaryLanguage: each code is mapped to its
            // display value and then to the window item with that title. Empty segments, such as
            // those from "1033,,1031", are skipped, and codes with no lookup entry leave nothing
            // selected.
            foreach (var current in this.SummaryLanguage.Split(','))
            {
                if (string.IsNullOrEmpty(current))
                    continue;
                var languageCodeDisplayValue = AvailableLanguages.Where(x => x.Code == current).FirstOrDefault()?.DisplayValue;
                var selectedItem = items.Where(x => x.Title == languageCodeDisplayValue).FirstOrDefault();
                if (selectedItem != null)
                    selectedItem.Selected = true;
            }
            var model = new MultiSelectionViewModel("Summary information language", "Languages", items, System.Windows.Controls.DataGridSelectionMode.Extended);
            var language = "";
            // The window is created for this model before ShowModalWindow blocks. Cancelling
            // leaves SummaryLanguage unchanged, because it is written only when the dialog is
            // confirmed.
            WindowManager.CreateWindow<MultiSelectionWindow>(model, true);
            model.ShowModalWindow();
            if (model.IsConfirmed)
            {
                // Codes are appended in the order of model.Items, each with a leading comma.
                // Selecting the entries for 1033 and 1031 builds ",1033,1031".
                foreach (var item in model.Items.Where(x => x.Selected).ToList())
                {
                    var code = AvailableLanguages.Where(x => x.DisplayValue == item.Title).FirstOrDefault().Code;
                    language += "," + code;
                }
                // The first character is the extra leading comma and is dropped, giving
                // "1033,1031". With nothing selected the language becomes an empty string.
                if (language.Length>0)
                    this.SummaryLanguage = language.Substring(1);
                else
                    this.SummaryLanguage = "";
            }
        }

        public IDictionary<bool, string> RequiresElevatedPrivilegesOptions => MsiDatabaseConstants.RequiresElevatedPrivilegesOptionsSummaryInfo;
        /// <summary>
        /// True when no database is open or the open one is not a transform; comparing with != true
        /// makes a null database count as true.
        /// </summary>
        public bool IsDisabledWithMST
        {
            get
            {
                var db=MsiDatabaseManager.GetDatabase();
                return db?.IsTransform != true;
            }
        }

    }
}
