/*
 * Reads navigation JSON and stores the result in the given InAppDefinition instead of returning
 * it.
 */
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.InApp;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface INavigationLoader
    {
        void LoadInAppNavigations(JObject navigationDefinitions,
                                  InAppDefinition inAppDefinition);
    }
}
