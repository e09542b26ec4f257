/*
 * Event given to Dismissed handlers, carrying the result the form was dismissed with.
 */
using DorvaLin.Core.Framework.Form.Custom;

namespace DorvaLin.Core.Framework.Form.Events
{
    public class FormDismissedEvent : FormEvent
    {
        public ModalFormResult Result { get; }

        internal FormDismissedEvent(IFormViewModel formViewModel, ModalFormResult modalFormResult) : base(formViewModel)
        {
            Result = modalFormResult;
        }
    }
}
