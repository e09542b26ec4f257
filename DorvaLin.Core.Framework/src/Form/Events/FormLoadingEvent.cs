/*
 * Event given to Loading handlers; it carries nothing beyond the form in FormEvent.
 */
using DorvaLin.Core.Framework.Form.Custom;

namespace DorvaLin.Core.Framework.Form.Events
{
    public class FormLoadingEvent : FormEvent
    {
        internal FormLoadingEvent(IFormViewModel formViewModel) : base(formViewModel)
        {
        }
    }
}
