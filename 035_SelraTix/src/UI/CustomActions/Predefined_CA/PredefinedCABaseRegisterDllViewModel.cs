using System;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;

namespace SelraTix.UI.CustomActions.Predefined_CA
{
    /// <summary>
    /// Shared base of the Register DLL and Unregister DLL actions: Target holds the DLLs as
    /// "[#fileKey]" references separated by '|'.
    /// </summary>
    public abstract class PredefinedCABaseRegisterDllViewModel : PredefinedCABaseViewModel
    {
        private readonly ObservableList<string> _arguments = new ObservableList<string>();

        protected PredefinedCABaseRegisterDllViewModel(MsiDataRow row) : base(row)
        {
            AddDllCommand = new CommandDelegate(AddDll);
            RemoveDllCommand = new CommandDelegate(RemoveDll, () => SelectedArgumentIndex >= 0);
        }

        public ICommand AddDllCommand { get; }

        public ICommand RemoveDllCommand { get; }

        public ObservableList<string> Arguments => _arguments;

        protected override void ReadArguments()
        {
            _arguments.Reset(Target.IsEmpty()
                ? Enumerable.Empty<string>()
                : Target.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
        }

        protected override void WriteArguments()
        {
            Target = string.Join("|", _arguments);
        }

        private void AddDll()
        {
            var viewModel = new SelectFileFromMsiViewModel(null, false);
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel);
            viewModel.ShowModalWindow();

            if (viewModel.Confirmed && viewModel.SelectedFiles.IsNotEmpty())
            {
                _arguments.AddRange(viewModel.SelectedFiles.Select(file => "[#" + file.FileKey + "]"));
                WriteArguments();
                SelectedArgumentIndex = _arguments.Count - 1;
            }
        }

        private void RemoveDll()
        {
            var selectAt = SelectedArgumentIndex;
            _arguments.RemoveAt(selectAt);
            WriteArguments();
            SelectedArgumentIndex = Math.Min(selectAt, _arguments.Count - 1);
        }
    }
}
