/*
 * Exception that carries a full message and a separate, shorter ShortMessage, optionally wrapping
 * an inner cause.
 */
using System;

namespace SelraTix.Templates
{
    internal class TemplateException : Exception
    {
        #region Constructors

        public TemplateException(string msg, string shortMessage)
            : base(msg)
        {
            ShortMessage = shortMessage;
        }

        public TemplateException(string msg, string shortMessage, Exception e)
            : base(msg, e)
        {
            ShortMessage = shortMessage;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set only by the constructors, and may be empty, since AddNewTemplate passes
        /// string.Empty.
        /// </summary>
        public string ShortMessage { get; private set; }

        #endregion
    }
}
