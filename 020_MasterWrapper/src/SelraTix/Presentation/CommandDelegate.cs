/*
 * The synchronous counterpart wraps parameterless execute and can-execute callbacks in lambdas
 * that discard the object command parameter.
 */
namespace SelraTix.Presentation;

using System;

public class CommandDelegate : CommandDelegate<object>
{
    public CommandDelegate(Action executeMethod) : base(_ => executeMethod())
    {
    }

    public CommandDelegate(Action executeMethod, Func<bool> canExecuteMethod) : base(_ => executeMethod(), _ => canExecuteMethod())
    {
    }
}
