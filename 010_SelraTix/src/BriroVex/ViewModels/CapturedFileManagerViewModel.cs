using System.Collections.Generic;
using BriroVex.Models;
using SelraTix.Presentation;

namespace BriroVex.ViewModels
{
    /// <summary>
    /// The captured files window: the folder trees whose files and folders the user excludes.
    /// </summary>
    public class CapturedFileManagerViewModel : WindowViewModel
    {
        public CapturedFileManagerViewModel(IReadOnlyCollection<CapturedDirectory> roots)
        {
            Roots = roots;
        }

        public IReadOnlyCollection<CapturedDirectory> Roots { get; }
    }
}
