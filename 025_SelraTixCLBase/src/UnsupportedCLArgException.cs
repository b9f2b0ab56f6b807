/*
 * Raised for unrecognized commands and for missing options or option values.
 */
using System;

namespace SelraTix.CLBase
{
    public class UnsupportedCLArgException : Exception
    {
        public UnsupportedCLArgException(string message) : base(message)
        {

        }
    }
}
