/*
 * Makes module lookup available to scripts under the global name __ModuleLoader. Its getModule
 * method asks the injected repository for a module by id and returns that module's script value.
 */
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Modules
{
    [GlobalScriptObject("__ModuleLoader")]
    public class ModuleLoaderScriptObject : ScriptObjectBase
    {
        private readonly IScriptModuleRepository _scriptModuleRepository;

        public ModuleLoaderScriptObject(IScriptModuleRepository scriptModuleRepository)
        {
            _scriptModuleRepository = scriptModuleRepository;
        }

        [ScriptObjectMethod("getModule")]
        public object GetModule(string moduleId)
        {
            return _scriptModuleRepository.GetModule(moduleId).GetScriptValue();
        }
    }
}
