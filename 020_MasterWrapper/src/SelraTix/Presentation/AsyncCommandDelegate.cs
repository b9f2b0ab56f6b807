/*
 * Adapts parameterless async execute and can-execute callbacks to the object-parameter base
 * command by wrapping each in a lambda that ignores the command parameter.
 */
namespace SelraTix.Presentation;

using System;
using System.Threading.Tasks;

public class AsyncCommandDelegate : AsyncCommandDelegate<object>, IAsyncCommand, IAsyncCommand<object>, IRaiseCanExecuteChanged
{
    public AsyncCommandDelegate(Func<Task> executeMethod) : base(_ => executeMethod())
    {
    }

    public AsyncCommandDelegate(Func<Task> executeMethod, Func<bool> canExecuteMethod) : base(_ => executeMethod(), _ => canExecuteMethod())
    {
    }
}
