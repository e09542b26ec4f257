/*
 * Contract for reading one in-app definition from an app definition JSON token.
 */
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.InApp;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface IInAppLoader
    {
        #region Public Methods

        InAppDefinition LoadInApp(JToken jsonAppDefinition);

        #endregion
    }
}
