/*
 * Creates script contexts for an in-app id. The overload with a form context defaults to the
 * DataContext feature, the other one to None.
 */
using DorvaLin.Core.Framework.Context;

namespace DorvaLin.Core.Framework.Scripting
{
    public interface IScriptFactory
    {

        IScriptContext CreateScriptContext(string inAppId, ScriptOptionalFeatures optionalFeatures = ScriptOptionalFeatures.None);
        IScriptContext CreateScriptContext(IContext formContext, string inAppId, ScriptOptionalFeatures optionalFeatures = ScriptOptionalFeatures.DataContext);

    }
}
