/*
 * Splits a command-line string into arguments with CommandLineToArgvW, returning an empty list for
 * null or empty text or when the call yields a null pointer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SelraTix.Commons;

public static class CommandLineToArg
{
    public static List<string> Convert(string text)
    {
        var lst = new List<string>();
        if (string.IsNullOrEmpty(text))
        {
            return lst;
        }

        var argv = PInvoke.CommandLineToArgvW(text, out var argumentCount);

        if (argv != IntPtr.Zero)
        {
            try
            {
                for (var i = 0; i < argumentCount; i++)
                {
                    // argv holds one pointer per argument, read at offset i * IntPtr.Size; the
                    // block is released in finally even if reading fails.
                    var arg = Marshal.PtrToStringUni(Marshal.ReadIntPtr(argv, i * IntPtr.Size));
                    lst.Add(arg);
                }
            }
            finally
            {
                PInvoke.LocalFree(argv);
            }
        }

        return lst;
    }
}
