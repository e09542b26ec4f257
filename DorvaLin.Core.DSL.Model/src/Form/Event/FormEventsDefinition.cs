/*
 * Collects a form's event handlers in a list that other code in the assembly can change.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.DSL.Model.Form.Event
{
    public class FormEventsDefinition
    {
        internal IList<FormEventHandlerDefinition> Handlers { get; } = new List<FormEventHandlerDefinition>();

        /// <summary>
        /// The filter is lazy, so handlers added before enumeration are included. A type with no
        /// handlers gives an empty sequence.
        /// </summary>
        public IEnumerable<FormEventHandlerDefinition> GetEventHandlers(FormEventType eventType)
        {
            return Handlers.Where(eventDefinition => eventDefinition.Type == eventType);
        }
    }
}
