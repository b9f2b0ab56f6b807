/*
 * Three view model contracts that share a nullable Value: a value-only form, an async form with
 * awaitable finish and cancel, and a synchronous form with a flag to suppress cascade updates.
 */
using System.Threading.Tasks;

namespace SelraTix.ViewModels
{
	public interface IDataGridCECViewModel
	{
		object? Value { get; set; }
	}
	public interface IAsyncDataGridCECViewModel
	{
		Task FinishEditing();
		Task CancelEditing();
		object? Value { get; set; }
	}
	public interface ICECViewModel
	{
		void FinishEditing();
		void CancelEditing();
		object? Value { get; set; }
		bool SuppressCascadeUpdate { get; set; }
	}
}
