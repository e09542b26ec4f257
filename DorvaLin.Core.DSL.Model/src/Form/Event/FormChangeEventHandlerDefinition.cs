/*
 * Change-event handler that holds its script and the arguments it reacts to, always typed as
 * FormEventType.Change.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.DSL.Model.Form.Event
{
    public class FormChangeEventHandlerDefinition : FormEventHandlerDefinition
    {
        private readonly FormChangeEventArgument[] _arguments;

        public IReadOnlyCollection<FormChangeEventArgument> Arguments => _arguments;

        public FormChangeEventHandlerDefinition(string script, IEnumerable<FormChangeEventArgument> eventArguments) : base(FormEventType.Change, script)
        {
            // Copies the arguments into an array when the handler is built, so later changes to
            // the source sequence do not reach Arguments.
            _arguments = eventArguments.ToArray();
        }
    }
}
