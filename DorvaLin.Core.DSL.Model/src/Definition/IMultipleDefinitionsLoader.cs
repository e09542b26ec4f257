using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Definition
{
    /// <summary>
    /// Works on one JSON node rather than on whole app packages, and may yield several definitions
    /// for that node. It is covariant like the other loaders.
    /// </summary>
    public interface IMultipleDefinitionsLoader<out TDefinition>
    {
        /// <summary>
        /// Load the definitions given in a JSON definition at a certain point.
        /// </summary>
        /// <param name="token">
        /// The JSON token containing the definition and possibly its subtree 
        /// represented by a <see cref="JToken"/>.
        /// </param>
        IEnumerable<TDefinition> Load(JToken token);
    }
}
