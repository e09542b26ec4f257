/*
 * Holds a form's definition. Id and InAppId are fixed by the constructor, while context, events
 * and per-state definitions are assigned afterwards.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Form.Event;
using DorvaLin.Core.DSL.Model.State;

namespace DorvaLin.Core.DSL.Model.Form
{
    public class FormDefinition
    {
        public string Id { get; private set; }

        public string InAppId { get; private set; }

        public ContextDefinition Context { get; set; }

        /// <summary>
        /// Context and Events stay null until assigned.
        /// </summary>
        public FormEventsDefinition Events { get; set; }

        /// <summary>
        /// Starts as an empty dictionary with at most one StateDefinition per FormState.
        /// </summary>
        public IDictionary<FormState, StateDefinition> States { get; set; } = new Dictionary<FormState, StateDefinition>();

        public FormDefinition(string id, string inAppId)
        {
            Id = id;
            InAppId = inAppId;
        }
    }
}
