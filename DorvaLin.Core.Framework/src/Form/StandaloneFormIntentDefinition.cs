/*
 * An intent definition that also carries the IStandaloneFormContext given when a standalone form
 * is opened.
 */
using DorvaLin.Core.DSL.Model.Intent;

namespace DorvaLin.Core.Framework.Form {
    public class StandaloneFormIntentDefinition : IntentDefinition {
        public IStandaloneFormContext FormContext { get; }

        public StandaloneFormIntentDefinition(string id, IStandaloneFormContext formContext) : base(id) {
            FormContext = formContext;
        }
    }
}
