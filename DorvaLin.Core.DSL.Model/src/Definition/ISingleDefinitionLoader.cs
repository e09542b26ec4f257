/*
 * Loads one definition from a JSON token, and TDefinition is covariant.
 */
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface ISingleDefinitionLoader<out TDefinition>
    {
        TDefinition Load(JToken token);
    }
}
