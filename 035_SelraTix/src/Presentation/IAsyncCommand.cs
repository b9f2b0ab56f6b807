/*
 * Async command contract exposing an ICommand wrapper, an awaitable execute and a can-execute
 * check.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace SelraTix.Presentation
{
	public interface IAsyncCommand<in T> : IRaiseCanExecuteChanged
	{
		ICommand Command { get; }
		Task ExecuteAsync(T obj);
		bool CanExecute(object obj);
	}
}
