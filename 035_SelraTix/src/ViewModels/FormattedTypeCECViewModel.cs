/*
 * Extends the select-item cell editor view model, passing the data object and value lookups to its
 * base. It adds an IsFormatted flag that raises change notification when set.
 */
using SelraTix.Database;
using System.Collections.Generic;
using SelraTix.Config;

namespace SelraTix.ViewModels
{
    public class FormattedTypeCECViewModel : SelectItemCECViewModel
    {
        private bool isFormatted;

        public FormattedTypeCECViewModel(MsiDataObject dataObject, IEnumerable<BaseCellValueLookup> valueLookups)
                : base(dataObject, valueLookups)
        {
        }

        public bool IsFormatted
        {
            get { return isFormatted; }
            set { SetProperty(ref isFormatted, value, nameof(IsFormatted)); }
        }
    }
}
