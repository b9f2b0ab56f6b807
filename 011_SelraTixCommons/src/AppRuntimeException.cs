/*
 * Application exception with a message and an optional inner cause.
 */
using System;

namespace SelraTix.Commons;

public class AppRuntimeException : Exception
{
    public AppRuntimeException(string msg)
        : base(msg)
    {
    }

    public AppRuntimeException(string msg, Exception e)
        : base(msg, e)
    {
    }
}
