using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Widget.Definition;

namespace DorvaLin.Core.DSL.Model.Definition
{
    /// <summary>
    /// Internal to this assembly. The result is typed only as the base widget interface, so code
    /// that needs a concrete widget kind must type-check the returned object.
    /// </summary>
    internal interface IWidgetLoader
    {
        /// <summary>
        /// Load a widget definition located in a JSON definition at a certain point.
        /// </summary>
        /// <returns>Returns the JSON definitions as a
        /// <see cref="IBaseWidgetDefinition"/> object for further inspection.
        /// </returns>
        /// <param name="inAppId">
        /// The id of the definitions InApp.
        /// </param>
        /// <param name="jToken">
        /// The JSON token containing the definition and possibly its subtree 
        /// represented by a <see cref="JToken"/>.
        /// </param>
        IBaseWidgetDefinition Load(string inAppId, JToken jToken);
    }
}
