/*
 * Base of the form events; private protected construction limits subclasses to this assembly.
 */
namespace DorvaLin.Core.Framework.Form.Events
{
    public abstract class FormEvent
    {
        public IFormViewModel Form { get; }

        private protected FormEvent(IFormViewModel formViewModel)
        {
            Form = formViewModel;
        }
    }
}
