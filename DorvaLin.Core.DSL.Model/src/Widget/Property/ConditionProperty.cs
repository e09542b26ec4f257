/*
 * Turns a raw widget property value into a condition, picking the concrete subclass from the
 * value's runtime type. The class attribute names Create as the method to build it with. A JObject
 * is routed by its "type" field, a plain string becomes a condition id, a bool becomes a constant
 * id condition, and an existing ScriptProperty becomes a script condition. Any other value, null
 * included, yields null rather than an exception.
 */
using System;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    [CreateWidgetPropertyUsingMethod("Create")]
    public abstract class ConditionProperty : AbstractProperty
    {
        internal static ConditionProperty Create(object value)
        {
            switch (value)
            {
                case JObject jObjectValue:
                    return CreateFromJObject(jObjectValue);
                case string stringValue:
                    return CreateFromString(stringValue);
                case bool boolValue:
                    return CreateFromBool(boolValue);
                case ScriptProperty scriptProperty:
                    return CreateFromScript(scriptProperty);
                default:
                    return null;
            }
        }

        private static ConditionProperty CreateFromJObject(JObject conditionJson)
        {
            // A missing or null "type" becomes an empty string, so both comparisons below fail and
            // the method returns null instead of throwing.
            var type = (conditionJson["type"]?.Value<string>()) ?? String.Empty;

            // The comparison ignores case, so "ID" and "Script" are accepted as well.
            if (type.Equals("id", StringComparison.OrdinalIgnoreCase))
            {
                // A missing "fqn" field gives an id condition with an empty id, not a null
                // property.
                return new ConditionIdProperty((conditionJson["fqn"]?.Value<string>()) ?? string.Empty);
            }
            if (type.Equals("script", StringComparison.OrdinalIgnoreCase))
            {
                return new ConditionScriptProperty(conditionJson);
            }
            return null;
        }

        private static ConditionProperty CreateFromString(string conditionId)
        {
            return new ConditionIdProperty(conditionId);
        }

        private static ConditionProperty CreateFromBool(bool conditionConstant)
        {
            return new ConditionIdProperty(conditionConstant);
        }

        private static ConditionProperty CreateFromScript(ScriptProperty scriptProperty)
        {
            return new ConditionScriptProperty(scriptProperty);
        }

        protected ConditionProperty(object conditionObject)
            : base(conditionObject)
        {
        }
    }
}
