/*
 * Shared base for editor models of predefined custom actions whose settings live in the row's
 * Target text. The constructor builds the shown name from the Id and display name that subclasses
 * supply, then calls ReadArguments so subclass fields are filled from Target. Refresh rereads them
 * after the base reloads the row, and WriteArgumentsCommand pushes edits back through
 * WriteArguments.
 */
using SelraTix.Database;
using SelraTix.Presentation;
using System.Windows.Input;

namespace SelraTix.UI.CustomActions.Predefined_CA {
    public abstract class PredefinedCABaseViewModel : CustomActionsEditorModel {
        private readonly string _actionName;
        private int _selectedArgumentIndex;

        public PredefinedCABaseViewModel(MsiDataRow row) : base(row) {
            WriteArgumentsCommand = new CommandDelegate(WriteArguments);
            // A suffix after the Id becomes part of the name: Action "MP_SetCopyToUserProfile2"
            // with Id "MP_SetCopyToUserProfile" shows as "Copy to UserProfile (2)".
            if (Action.Length > GetId().Length)
                _actionName = GetDisplayName() + " (" + Action.Replace(GetId(), string.Empty) + ")";
            else _actionName = GetDisplayName();

            // -1 means no argument is selected.
            _selectedArgumentIndex = -1;
            // This runs before the subclass constructor body, so overrides must not depend on
            // anything that body sets.
            ReadArguments();
        }

        public abstract string GetId();
        public abstract string GetDisplayName();

        protected abstract void ReadArguments();


        public ICommand WriteArgumentsCommand { get; }

        public int SelectedArgumentIndex {
            get => _selectedArgumentIndex;
            set => SetProperty(ref _selectedArgumentIndex, value);
        }

        public override string MPDisplayName => _actionName;

        protected abstract void WriteArguments();

        public override void Refresh() {
            base.Refresh();
            ReadArguments();
        }
    }
}
