/*
 * Exception type with an optional message and no data beyond the base Exception.
 */
using System;

namespace SelraTix.Toolbox.UI.Intune
{
    internal class IntuneAppInitializationCancelledException : Exception
    {
        public IntuneAppInitializationCancelledException(string? message = null) : base(message) { }
    }
}
