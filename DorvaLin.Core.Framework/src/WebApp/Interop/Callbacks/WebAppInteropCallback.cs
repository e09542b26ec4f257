/*
 * Binds a page callback id to its invoker, so callers supply only arguments; Invoke hands the id
 * and those arguments to WebAppInteropCallbackInvoker.
 */
namespace DorvaLin.Core.Framework.WebApp.Interop.Callbacks
{
    /// <summary>
    /// Provides access to a callback defined by the web page.
    /// </summary>
    public class WebAppInteropCallback
    {
        private readonly int _id;
        private readonly WebAppInteropCallbackInvoker _invoker;

        #region Construction

        public WebAppInteropCallback(int id, WebAppInteropCallbackInvoker invoker)
        {
            _id = id;
            _invoker = invoker;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Because of params, calling with no arguments passes an empty array.
        /// </summary>
        public void Invoke(params object[] arguments)
        {
            _invoker.Invoke(_id, arguments);
        }

        #endregion
    }
}
