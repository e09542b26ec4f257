using System;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
    /// <summary>
    /// A native value that travels through scripts as string pairs and comes back as an object of
    /// the same type, built with its parameterless constructor.
    /// </summary>
    public abstract class ScriptSerializableObject
    {
        protected abstract void Serialize(IDictionary<string, string> outputValues);

        protected abstract void Deserialize(IDictionary<string, string> inputValues);

        public IDictionary<string, string> Serialize()
        {
            var values = new Dictionary<string, string>();
            Serialize(values);
            return values;
        }

        public static ScriptSerializableObject Create(Type type, IDictionary<string, string> values)
        {
            var serializableObject = (ScriptSerializableObject) Activator.CreateInstance(type);
            serializableObject.Deserialize(values ?? new Dictionary<string, string>());
            return serializableObject;
        }
    }
}
