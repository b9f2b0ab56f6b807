/*
 * Gates commands on the application's license being valid. The generic classes build a can-execute
 * predicate that asks LicenseValidationManager, found through DependencyManager, whether the
 * license is valid, and AND in the caller's predicate when one is given. The non-generic classes
 * adapt parameterless actions and predicates to the object-typed generic forms, so they share the
 * same license gate. The sync classes wrap CommandDelegate and the async ones wrap
 * AsyncCommandDelegate.
 */
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Presentation;
using System;
using System.Threading.Tasks;

namespace SelraTix.Command
{
    public class AsyncActivatedAppCommand<T> : AsyncCommandDelegate<T>
    {
        /// <summary>
        /// The manager is looked up each time the predicate runs, so a license that becomes valid
        /// later enables the command without rebuilding it.
        /// </summary>
        public AsyncActivatedAppCommand(Func<T, Task> executeMethod) 
            : base(executeMethod, canExecuteMethod: (T del) => DependencyManager.Find<LicenseValidationManager>().IsValid())
        {
        }

        /// <summary>
        /// The license check runs first and short-circuits; a null caller predicate makes the
        /// predicate return false rather than true.
        /// </summary>
        public AsyncActivatedAppCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod) 
            : base(executeMethod, canExecuteMethod: (T del) => DependencyManager.Find<LicenseValidationManager>().IsValid() && canExecuteMethod != null && canExecuteMethod(del))
        {
        }
    }

    public class AsyncActivatedAppCommand : AsyncActivatedAppCommand<object>, IAsyncCommand, IAsyncCommand<object>, IRaiseCanExecuteChanged
    {
        public AsyncActivatedAppCommand(Func<Task> executeMethod)
            : base(executeMethod: (o) => executeMethod())
        {
        }

        public AsyncActivatedAppCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
            : base(executeMethod: (o) => executeMethod(), canExecuteMethod: (o) => canExecuteMethod())
        {
        }
    }

    public class ActivatedAppCommand<T> : CommandDelegate<T>
    {
        public ActivatedAppCommand(Action<T> executeMethod) 
            : base(executeMethod, canExecuteMethod: (T del) => DependencyManager.Find<LicenseValidationManager>().IsValid())
        {
        }

        public ActivatedAppCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(executeMethod, canExecuteMethod: (T del) => DependencyManager.Find<LicenseValidationManager>().IsValid() && canExecuteMethod != null && canExecuteMethod(del))
        {
        }
    }

    public class ActivatedAppCommand : ActivatedAppCommand<object>
    {
        public ActivatedAppCommand(Action executeMethod)
            : base(executeMethod: (o) => { executeMethod(); } )
        {
        }

        public ActivatedAppCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(executeMethod: (o) => { executeMethod(); }, canExecuteMethod: (o) => canExecuteMethod())
        {
        }
    }
}
