/*
 * Contract for handling an exception asynchronously, returning a task to await.
 */
using System;
using System.Threading.Tasks;

namespace SelraTix.Services
{
	public interface IExceptionHandler
	{
		Task Handle(Exception e);
	}
}
