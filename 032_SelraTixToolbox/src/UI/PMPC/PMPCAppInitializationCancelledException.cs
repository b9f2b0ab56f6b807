using System;

namespace SelraTix.Toolbox.UI.PMPC
{
    /// <summary>
    /// Signals user cancellation, distinct from a failure during app initialization.
    /// </summary>
    class PMPCAppInitializationCancelledException : Exception
    {
        /// <summary>
        /// A null message passes through to the base Exception unchanged.
        /// </summary>
        public PMPCAppInitializationCancelledException(string message = null) : base(message)
        {
        }
    }
}
