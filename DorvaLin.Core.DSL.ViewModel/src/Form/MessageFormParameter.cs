using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
    /// <summary>
    /// Passes a message to a form; MessageFormModifier shows it in a message block at the top of the
    /// form at the given level.
    /// </summary>
    public class MessageFormParameter : Framework.Form.IFormParameter
    {
        public string Message { get; }

        public MessageBlockLevel Level { get; }

        public MessageFormParameter(string message, MessageBlockLevel messageBlockLevel)
        {
            Message = message;
            Level = messageBlockLevel;
        }
    }
}
