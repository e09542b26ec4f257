using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// Base of the properties that name something to run: a command, an intent or a group.
    /// </summary>
    [CreateWidgetPropertyUsingMethod("Create")]
    public abstract class ActionProperty : AbstractProperty
    {
        /// <summary>
        /// A string names a command. An object names what it runs by its key: "intent", "command",
        /// "group" or "action" (a reference resolved when shown). Anything else yields null.
        /// </summary>
        internal static ActionProperty Create(object value)
        {
            switch (value)
            {
                case string commandId:
                    return new CommandProperty(commandId);
                case JObject actionJson when actionJson["intent"] != null:
                    return new IntentProperty(actionJson);
                case JObject actionJson when actionJson["command"] != null:
                    return new CommandProperty(actionJson);
                case JObject actionJson when actionJson["group"] != null:
                    return new GroupProperty(actionJson);
                case JObject actionJson when actionJson["action"] != null:
                    return new ActionReferenceProperty(actionJson);
                default:
                    return null;
            }
        }

        protected ActionProperty(object rawValue) : base(rawValue)
        {
        }
    }
}
