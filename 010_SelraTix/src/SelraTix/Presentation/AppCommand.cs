/*
 * Gates every command on the license: each command's can-execute check first asks the
 * LicenseValidationManager found through DependencyManager whether it is valid, and only then runs
 * any caller-supplied predicate. The non-generic AppCommand adapts parameterless actions to the
 * object-typed generic form. AsyncAppCommand applies the same gating to task-returning methods.
 */
using SelraTix.Commons;
using SelraTix.Licensing;
using System;
using System.Threading.Tasks;

namespace SelraTix.Presentation
{
    public class AppCommand<T> : CommandDelegate<T>
    {
        public AppCommand(Action<T> executeMethod)
            : base(
                executeMethod, del => DependencyManager.Find<LicenseValidationManager>().IsValid())
        {
        }

        /// <summary>
        /// The license check runs before the predicate. A null canExecuteMethod makes the command
        /// never executable; it does not fall back to the license check alone.
        /// </summary>
        public AppCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(
                executeMethod,
                del =>
                    DependencyManager.Find<LicenseValidationManager>().IsValid() && canExecuteMethod != null &&
                    canExecuteMethod(del))
        {
        }
    }

    public class AppCommand : AppCommand<object>
    {
        /// <summary>
        /// The command parameter is discarded, so the action runs the same whatever value the
        /// binding passes.
        /// </summary>
        public AppCommand(Action executeMethod)
            : base(
                o => executeMethod())
        {
        }

        public AppCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(
                o => executeMethod(), o => canExecuteMethod != null && canExecuteMethod())
        {
        }
    }

    public class AsyncAppCommand<T> : AsyncCommandDelegate<T>
    {
        public AsyncAppCommand(Func<T, Task> executeMethod)
            : base(executeMethod, del => DependencyManager.Find<LicenseValidationManager>().IsValid())
        {
        }

        public AsyncAppCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod)
            : base(
                executeMethod,
                del =>
                    DependencyManager.Find<LicenseValidationManager>().IsValid() && canExecuteMethod != null &&
                    canExecuteMethod(del))
        {
        }
    }
}
