/*
 * Exception type carrying only a message, for failed resource indexing.
 */
using System;

namespace SelraTix.Mrm
{
    internal class MsixResourceIndexerException : Exception
    {
        public MsixResourceIndexerException(string message) : base(message)
        {
        }
    }

}
