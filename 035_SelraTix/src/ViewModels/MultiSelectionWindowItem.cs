/*
 * Holds one entry of a multi-selection list: a title plus selected and enabled flags. Each setter
 * stores the value and then raises a property-changed notification under that property's name, so
 * bound views refresh.
 */
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    public class MultiSelectionWindowItem : NotifyPropertyChangedSupport
    {
        private bool selected;
        private string title;
        /// <summary>
        /// Items start enabled and unselected until a caller changes them.
        /// </summary>
        private bool isEnabled = true;

        public MultiSelectionWindowItem(string title)
        {
            this.title = title;
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                OnPropertyChanged("Selected");
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
    }
}
