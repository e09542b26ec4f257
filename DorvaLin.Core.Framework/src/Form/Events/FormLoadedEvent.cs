/*
 * Event given to Loaded handlers; it carries nothing beyond the form in FormEvent.
 */
using DorvaLin.Core.Framework.Form.Custom;

namespace DorvaLin.Core.Framework.Form.Events
{
    public class FormLoadedEvent : FormEvent
    {
        internal FormLoadedEvent(IFormViewModel formViewModel) : base(formViewModel)
        {
        }
    }
}
