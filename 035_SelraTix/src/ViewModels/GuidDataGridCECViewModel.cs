/*
 * Adds a command that replaces the cell value with a new random GUID, upper-cased and wrapped in
 * braces, such as {0F8FAD5B-D9CB-469F-A165-70867728950E}.
 */
using SelraTix.Database;
using SelraTix.Presentation;
using System;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class GuidDataGridCECViewModel : DefaultMsiDataObjectCECViewModel
    {
        public GuidDataGridCECViewModel(MsiDataObject dataObject) : base(dataObject)
        {
            GenerateGuidCommand = new CommandDelegate(GenerateNewGuid);
        }

        public ICommand GenerateGuidCommand { get; private set; }

        private void GenerateNewGuid()
        {
            var newGuid = Guid.NewGuid();
            Value = "{" + newGuid.ToString().ToUpper() + "}";
        }
    }
}
