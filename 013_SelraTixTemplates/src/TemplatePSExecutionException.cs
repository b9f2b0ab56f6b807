/*
 * Error type derived from the application's runtime exception. Its constructors are internal, so
 * only this assembly creates it.
 */
using System;
using SelraTix.Commons;

namespace SelraTix.Templates
{
    public class TemplatePSExecutionException : AppRuntimeException
    {
        internal TemplatePSExecutionException(string message) : base(message)
        {
        }

        internal TemplatePSExecutionException(string message, Exception e) : base(message, e)
        {
        }
    }
}
