using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// Names an action by id only, <code>{ "action": "app.id" }</code>; the header resolves it to a
    /// command or a group when it is shown.
    /// </summary>
    public class ActionReferenceProperty : ActionProperty
    {
        public string Id { get; }

        public ActionReferenceProperty(JObject actionJson) : base(actionJson)
        {
            Id = actionJson.Value<string>("action");
        }
    }
}
