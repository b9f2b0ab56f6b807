/*
 * Contract for turning an exception into user feedback; callers await Handle.
 */
using System.Threading.Tasks;

namespace MasterWrapper.Base;

public interface IExceptionHandler
{
    Task Handle(System.Exception e);
}
