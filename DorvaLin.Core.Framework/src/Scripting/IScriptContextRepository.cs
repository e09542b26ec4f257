using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Scripting.Data;

namespace DorvaLin.Core.Framework.Scripting
{
    public interface IScriptContextRepository
    {

        /// <summary>
        /// Contexts can be looked up by InApp id, by data object or by form. The internal overloads
        /// add a usage choice and the form lookup.
        /// </summary>
        IScriptContext GetContext(string inAppId);

        IScriptContext GetContext(ICoreDataObject coreDataObject);
        internal IScriptContext GetContext(ICoreDataObject coreDataObject, ScriptCoreDataObjectUsage usage);

        /// <summary>
        /// Depending on the context object's type, one of the following will be returned:
        ///
        /// * Scripts from the form's current app
        /// * Scripts from the form's source app
        /// * The form's current data object is set as the current data object if the form is a data object form
        ///
        /// </summary>
        internal IScriptContext GetContext(IFormViewModel formViewModel);
    }
}
