/*
 * Error type for template operations such as duplicate names; the constructors are internal, so
 * callers can catch it but not create it.
 */
using System;
using SelraTix.Commons;

namespace SelraTix.Templates
{
    public class TemplateException : AppRuntimeException
    {
        internal TemplateException(string message) : base(message)
        {
        }

        internal TemplateException(string message, Exception e) : base(message, e)
        {
        }
    }
}
