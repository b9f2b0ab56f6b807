/*
 * Composite fragment for a hashtable literal delimited by @{ and }.
 */
using System;

namespace SelraTix.AppDeployToolkit;

public class HashTable(int level)
    : CompositeTextFragment(level)
{
    public const String StartString = "@{";

    public const String EndString = "}";
}
