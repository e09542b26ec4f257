using System.Threading.Tasks;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators.Listeners;

namespace DorvaLin.Core.Framework.Scripting.Modules
{
    public interface IScriptModuleRepository
    {

        /// <summary>
        /// Await InitializeAsync before calling GetModule.
        /// </summary>
        Task InitializeAsync();

        /// <summary>
        /// Returns the created script module or throws an exception (if the creation failes)
        /// </summary>
        IScriptModule GetModule(string moduleId);


        /// <summary>
        /// Returns false when no listener can be created for moduleId, whereas GetModule throws on
        /// failure.
        /// </summary>
        bool TryCreateModuleChangeListener(string moduleId, out IScriptChangeListener moduleChangeListener);

    }
}
