using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// Editor of a binary (stream) cell: it shows what the cell holds and loads a file into the
    /// cell or saves the cell to a file. A loaded file is written to the cell when the edit
    /// finishes.
    /// </summary>
    public class StreamDataGridCECViewModel : NotifyPropertyChangedSupport, IAsyncDataGridCECViewModel
    {
        private object _value;
        private string _loadedFile;
        private readonly bool _hasData;

        public StreamDataGridCECViewModel(MsiDataObject dataObject)
        {
            DataObject = dataObject;
            // Reading the value opens the stream; it is closed at once.
            var stream = dataObject.Value;
            (stream as System.IDisposable)?.Dispose();
            _hasData = stream != null;
            _value = _hasData ? Models.TableEditorCell.BinaryDataText : string.Empty;

            LoadStreamCommand = new CommandDelegate(LoadStream);
            SaveStreamCommand = new CommandDelegate(SaveStream, () => _hasData);
            FinishEditingCommand = new AsyncCommandDelegate(FinishEditing);
            CancelEditingCommand = new AsyncCommandDelegate(CancelEditing);
        }

        public MsiDataObject DataObject { get; }

        public object Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public ICommand LoadStreamCommand { get; }

        public ICommand SaveStreamCommand { get; }

        public ICommand FinishEditingCommand { get; }

        public ICommand CancelEditingCommand { get; }

        public async Task FinishEditing()
        {
            if (_loadedFile.IsEmpty())
            {
                return;
            }

            var stream = new MemoryStream(File.ReadAllBytes(_loadedFile));
            await DependencyManager.Find<CascadeActionViewModel>().UpdateAsync(DataObject, stream);
        }

        public Task CancelEditing()
        {
            _loadedFile = null;
            return Task.CompletedTask;
        }

        private void LoadStream()
        {
            var file = WindowManager.OpenFileDialog(string.Empty, "All files (*.*)|*.*");
            if (file.IsNotEmpty())
            {
                _loadedFile = file;
                Value = file;
            }
        }

        private void SaveStream()
        {
            var file = WindowManager.SaveFileDialog(string.Empty, "All files (*.*)|*.*");
            if (file.IsEmpty())
            {
                return;
            }

            using var stream = DataObject.Value as Stream;
            if (stream != null)
            {
                using (var output = File.Create(file))
                {
                    if (stream.CanSeek)
                    {
                        stream.Position = 0;
                    }

                    stream.CopyTo(output);
                }
            }
        }
    }
}
