/*
 * Event given to Dismissing handlers, carrying the pending result and letting any handler veto the
 * dismissal by calling Cancel.
 */
using DorvaLin.Core.Framework.Form.Custom;

namespace DorvaLin.Core.Framework.Form.Events
{
    public class FormDismissingEvent : FormEvent
    {
        public ModalFormResult Result { get; }
        /// <summary>
        /// Readable only inside this assembly, and once set by Cancel it stays true for this event.
        /// </summary>
        internal bool Cancelled { get; private set; }

        internal FormDismissingEvent(IFormViewModel formViewModel, ModalFormResult modalFormResult) : base(formViewModel)
        {
            Result = modalFormResult;
        }

        public void Cancel()
        {
            Cancelled = true;
        }
    }
}
