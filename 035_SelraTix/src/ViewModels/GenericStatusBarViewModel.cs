/*
 * Keeps the text and visibility of a two-item status bar in step for data binding, raising a
 * change notification on every property write. UpdateStatusBar copies both texts from a model and
 * shows or hides both items and the separator together. ClearStatusBar resets everything to empty
 * and hidden; it listens for database-closed events and also runs through OnDatabaseOpened, so
 * status from before an open is wiped.
 */
using SelraTix.Commons.Events;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Progress;
using SelraTix.Presentation;
using System.Windows;

namespace SelraTix.ViewModels
{
    public class GenericStatusBarViewModel : NotifyPropertyChangedSupport
    {
        private string firstItemText;
        private string secondItemText;
        /// <summary>
        /// All three visibilities start Hidden, so nothing shows until an update brings text.
        /// </summary>
        private Visibility firstItemVisibility = Visibility.Hidden;
        private Visibility secondItemVisibility = Visibility.Hidden;
        private Visibility firstSeperatorVisibility = Visibility.Hidden;

        public void UpdateStatusBar(StatusBarUpdateModel model)
        {
            FirstItemText = model.FirstText;
            SecondItemText = model.SecondText;

            // Reads the backing fields the setters above just wrote; one non-null text is enough
            // to show both items and the separator, e.g. FirstText "Ready" with SecondText null
            // still makes the empty second item visible.
            if (firstItemText == null && secondItemText == null)
            {
                FirstItemVisibility = Visibility.Hidden;
                FirstSeperatorVisibility = Visibility.Hidden;
                SecondItemVisibility = Visibility.Hidden;
            }
            else
            {
                FirstItemVisibility = Visibility.Visible;
                FirstSeperatorVisibility = Visibility.Visible;
                SecondItemVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Lowest possible priority for the database-closed event, and the opened handler below
        /// uses the next value up; public so callers can also clear the bar directly.
        /// </summary>
        [EventListener(Event = typeof(DatabaseClosedEvent), Priority = int.MinValue)]
        public void ClearStatusBar()
        {
            FirstItemText = null;
            SecondItemText = null;
            FirstItemVisibility = Visibility.Hidden;
            FirstSeperatorVisibility = Visibility.Hidden;
            SecondItemVisibility = Visibility.Hidden;
        }

        [EventListener(Event = typeof(DatabaseOpenedEvent), Priority = int.MinValue + 1)]
        private void OnDatabaseOpened(DatabaseOpenedEvent appEvent)
        {
            ClearStatusBar();
            // An event without a progress callback is only cleared; otherwise the callback's
            // AddProcessed is called after the clear.
            appEvent.ProgressCallback?.AddProcessed();
        }

        public string FirstItemText
        {
            get
            {
                return firstItemText;
            }
            set
            {
                // Notifies even when the value is unchanged, so bound views refresh on every
                // write.
                firstItemText = value;
                OnPropertyChanged(nameof(FirstItemText));
            }
        }

        public string SecondItemText
        {
            get
            {
                return secondItemText;
            }
            set
            {
                secondItemText = value;
                OnPropertyChanged(nameof(SecondItemText));
            }
        }

        public Visibility FirstItemVisibility
        {
            get
            {
                return firstItemVisibility;
            }
            set
            {
                firstItemVisibility = value;
                OnPropertyChanged(nameof(FirstItemVisibility));
            }
        }

        public Visibility SecondItemVisibility
        {
            get
            {
                return secondItemVisibility;
            }
            set
            {
                secondItemVisibility = value;
                OnPropertyChanged(nameof(SecondItemVisibility));
            }
        }

        public Visibility FirstSeperatorVisibility
        {
            get
            {
                return firstSeperatorVisibility;
            }
            set
            {
                firstSeperatorVisibility = value;
                OnPropertyChanged(nameof(FirstSeperatorVisibility));
            }
        }
    }
}
