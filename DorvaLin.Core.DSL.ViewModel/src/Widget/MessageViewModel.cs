/*
 * View model for a message widget that starts hidden and holds a translatable message, notifying
 * listeners whenever the message is replaced.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget
{
    using Core.DSL.Model.Widget.Property;
    using Framework.Widget;

    public class MessageViewModel : WidgetViewModel
    {
        private TranslationProperty _message;

        public MessageViewModel()
        {
            // Hidden until other code turns it visible.
            Visibility = false;
        }

        public TranslationProperty Message
        {
            get
            {
                return _message;
            }

            set
            {
                _message = value;
                // Raised on every assignment, even when the same value is set again.
                OnPropertyChanged(nameof(Message));
            }
        }
    }
}
