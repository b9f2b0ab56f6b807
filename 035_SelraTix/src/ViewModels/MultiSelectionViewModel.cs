/*
 * Backs a selection dialog that lists items in a grid and records whether the user confirmed. The
 * constructor copies the given items into an observable collection and, in Single mode only, hooks
 * each item's change event so that a selection change on one item deselects the rest.
 * ConfirmAction sets the confirmed flag before closing, so callers read IsConfirmed and each
 * item's Selected flag after the window closes.
 */
using SelraTix.Models;
using SelraTix.Presentation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    class MultiSelectionViewModel : WindowViewModel
    {
        private ObservableCollection<MultiSelectionWindowItem> items;
        private string title;
        private bool confirmed;
        private DataGridSelectionMode selectionMode;
        private string headerName;
        private string replaceText;

        public MultiSelectionViewModel(string title,string headerName, List<MultiSelectionWindowItem> items, DataGridSelectionMode selectionMode)
        {
            this.title = title;
            this.headerName = headerName;
            this.items = new ObservableCollection<MultiSelectionWindowItem>();
            this.selectionMode = selectionMode;
            foreach (var item in items)
            {
                this.items.Add(item);

                // Only Single mode subscribes; in other modes items change selection
                // independently.
                if (selectionMode == DataGridSelectionMode.Single)
                {
                    item.PropertyChanged += SingleSelectionModeHandler;
                }
            }
            ConfirmCommand = new CommandDelegate(ConfirmAction);
        }

        private void SingleSelectionModeHandler(object sender, PropertyChangedEventArgs args)
        {
            // Any change to Selected on one item, even to false, forces every other item to false;
            // e.g. selecting B among A, B, C leaves only B selected.
            if (args.PropertyName == "Selected")
            {
                foreach (var item in items)
                {
                    if (item != sender)
                    {
                        // Detached while writing Selected on another item so that write does not
                        // re-enter this handler and start another pass over the list.
                        item.PropertyChanged -= SingleSelectionModeHandler;
                        item.Selected = false;
                        item.PropertyChanged += SingleSelectionModeHandler;
                    }
                }
            }
        }

        public ICommand ConfirmCommand { get; private set; }

        public ObservableCollection<MultiSelectionWindowItem> Items
        {
            get
            {
                return items;
            }
        }
        public string Title
        {
            get
            {
                return title;
            }
        }

        public string HeaderName
        {
            get
            {
                return headerName;
            }
        }

        private void ConfirmAction()
        {
            // Set before closing so the flag is already true when the caller resumes; closing the
            // window any other way leaves it false.
            confirmed = true;
            CloseWindow();
        }

        public bool IsConfirmed
        {
            get
            {
                return confirmed;
            }
        }

        public DataGridSelectionMode SelectionMode
        {
            get { return selectionMode; }
        }

        public string ReplaceText
        {
            get
            {
                return replaceText;
            }
            set
            {
                replaceText = value;
                OnPropertyChanged(nameof(ReplaceText));
            }
        }
    }
}
