using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.GeneralExceptionHandling
{
    /// <summary>
    /// Interface for calls for specified BackendExceptions encountered when loading, display and acting upon a list/form object preview
    /// </summary>
    public interface IGeneralExceptionHandler
    {
        /// <summary>
        /// Handles the current situation in the case of a backend exception which has appeared half way through loading a list and/or form page
        /// </summary>
        /// <param name="exception">The BackendException to handle</param>
        void HandleOnLoad(BackendException exception);

        /// <summary>
        /// Handles the current situation in the case of a backend exception which has appeared half way through a list/form object action
        /// </summary>
        /// <param name="exception">The BackendException to handle</param>
        void HandleOnAction(BackendException exception);
    }
}
