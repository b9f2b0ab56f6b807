using System.ComponentModel;
using SelraTix.Presentation;

namespace BriroVex.Models
{
    /// <summary>
    /// Captured tree item
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class CapturedTreeItem<T>
            : NotifyDataErrorInfoSupport2
    {
        /// <summary>
        /// parent
        /// </summary>
        private readonly T _parent;

        /// <summary>
        /// visibility
        /// </summary>
        private CapturedTreeVisibility _visibility;

        /// <summary>
        /// is excluded
        /// </summary>
        private bool _isExcluded;

        /// <summary>
        /// Match
        /// </summary>
        /// <param name="searchCriteria"></param>
        /// <returns></returns>
        public abstract bool Match(string searchCriteria);

        /// <summary>
        /// Constructor
        /// </summary>
        protected CapturedTreeItem(T parent)
        {
            _parent = parent;

            // Items start out visible, so a fresh item shows until a filter hides it.
            _visibility = CapturedTreeVisibility.Visible;
        }

        /// <summary>
        /// Exclusion updated
        /// </summary>
        public event PropertyChangedEventHandler ExclusionUpdated;

        /// <summary>
        /// Parent
        /// </summary>
        public T Parent => _parent;

        /// <summary>
        /// Visibiliy
        /// </summary>
        public CapturedTreeVisibility Visibility
        {
            get => _visibility;

            // SetProperty is given the name so bound views refresh Visibility.
            set => SetProperty(ref _visibility, value, nameof(Visibility));
        }

        /// <summary>
        /// Is excluded
        /// </summary>
        public bool IsExcluded
        {
            set
            {
                // The old value is kept so the exclusion notice fires only on a real change, not
                // when the same value is set again.
                var wasExcluded = _isExcluded;

                SetProperty(ref _isExcluded, value, nameof(IsExcluded));

                if (wasExcluded != _isExcluded)
                {
                    // Raised after SetProperty has stored the value, so handlers read the new
                    // state; with no subscriber attached nothing is raised.
                    ExclusionUpdated?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExcluded)));
                }
            }

            get => _isExcluded;
        }
    }
}
