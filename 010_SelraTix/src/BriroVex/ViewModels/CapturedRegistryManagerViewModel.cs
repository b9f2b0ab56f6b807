using System.Collections.Generic;
using BriroVex.Models;
using SelraTix.Presentation;

namespace BriroVex.ViewModels
{
    /// <summary>
    /// The captured registry window: the key trees whose keys and values the user excludes.
    /// </summary>
    public class CapturedRegistryManagerViewModel : WindowViewModel
    {
        public CapturedRegistryManagerViewModel(IReadOnlyCollection<CapturedRegistry> roots)
        {
            Roots = roots;
        }

        public IReadOnlyCollection<CapturedRegistry> Roots { get; }
    }
}
