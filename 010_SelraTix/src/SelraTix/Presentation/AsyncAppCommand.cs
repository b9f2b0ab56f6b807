namespace SelraTix.Presentation
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Asynchronous command which uses async delegates to execute code.
    /// </summary>
    public class AsyncAppCommand : AsyncAppCommand<object>, IAsyncCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncAppCommand" /> class.
        /// </summary>
        /// <param name="executeMethod">The execute method.</param> 
        public AsyncAppCommand(Func<Task> executeMethod)
            : base(o => executeMethod())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncAppCommand" /> class.
        /// </summary>
        /// <param name="executeMethod">The execute method.</param>
        /// <param name="canExecuteMethod">The can execute method.</param>
        public AsyncAppCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), canExecuteMethod == null ? null : new Func<object, bool>(o => canExecuteMethod()))
        {
        }
    }
}
