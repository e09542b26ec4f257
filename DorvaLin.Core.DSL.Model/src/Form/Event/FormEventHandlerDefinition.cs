/*
 * Immutable pairing of a form event type with the script that handles it.
 */
namespace DorvaLin.Core.DSL.Model.Form.Event
{
    public class FormEventHandlerDefinition
    {
        public FormEventType Type { get; }

        public string Script { get; }

        public FormEventHandlerDefinition(FormEventType eventType, string script)
        {
            Type = eventType;
            Script = script;
        }
    }
}
