using System;

namespace SelraTix.Toolbox.UI.VELVEREN
{
    /// <summary>
    /// Signals user cancellation, distinct from a failure during app initialization.
    /// </summary>
    class VELVERENAppInitializationCancelledException : Exception
    {
        /// <summary>
        /// A null message passes through to the base Exception unchanged.
        /// </summary>
        public VELVERENAppInitializationCancelledException(string message = null) : base(message)
        {
        }
    }
}
