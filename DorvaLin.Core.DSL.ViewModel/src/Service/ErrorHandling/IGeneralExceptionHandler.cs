/*
 * Handles backend exceptions, split by whether they arose while loading or during an action.
 */
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Service.ErrorHandling
{
    public interface IGeneralExceptionHandler
    {
        void HandleOnLoad(BackendException exception);

        void HandleOnAction(BackendException exception);
    }
}
